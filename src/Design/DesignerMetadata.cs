namespace BMS.Workflows.CustomActivities.Design
{
    using System.Activities.Presentation.Metadata;

    /// <summary>
    /// Registers this library's designers when a designer host builds its metadata.
    /// </summary>
    public class DesignerMetadata : IRegisterMetadata
    {
        public void Register()
        {
            var builder = new AttributeTableBuilder();
            ReceiveWithOperationContextDesigner.RegisterMetadata(builder);
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
