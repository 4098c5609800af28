/*
 * Copies facade objects into the data contracts that the bed-manager operations service takes.
 */
namespace BMS.Facade.Translators
{
    using BMSDataContract = BMS.DataContracts;
    using BMSFacadeData = BMS.Facade.Data;

    public static class BMOperationsTranslator
    {
        public static BMSDataContract.Transfer ToDataContract(BMSFacadeData.Transfer transfer)
        {
            // Only FlowId is copied, so OperationType stays null for the caller to set; a null
            // transfer throws NullReferenceException.
            return new BMSDataContract.Transfer { FlowId = transfer.FlowId };
        }

        public static BMSDataContract.WaitingListItem ToDataContract(BMSFacadeData.WaitingListItem waitingListItem)
        {
            // Id is passed on as the same II instance, not a copy.
            return new BMSDataContract.WaitingListItem { Id = waitingListItem.Id, FlowId = waitingListItem.FlowId };
        }
    }
}
