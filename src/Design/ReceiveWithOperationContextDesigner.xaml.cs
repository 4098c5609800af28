/*
 * Designer for the ReceiveWithOperationContext activity. RegisterMetadata adds this designer and a
 * description to that activity type through the attribute table builder, so the workflow designer
 * picks both up once the table is registered.
 */
namespace BMS.Workflows.CustomActivities.Design
{
    using System.Activities.Presentation.Metadata;
    using System.ComponentModel;

    using BMS.Workflows.CustomActivities.Utils;

    public partial class ReceiveWithOperationContextDesigner
    {
        public ReceiveWithOperationContextDesigner()
        {
            this.InitializeComponent();
        }

        public static void RegisterMetadata(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(typeof(ReceiveWithOperationContext), new DesignerAttribute(typeof(ReceiveWithOperationContextDesigner)));
            builder.AddCustomAttributes(typeof(ReceiveWithOperationContext), new DescriptionAttribute("Receive with OperationContext"));
        }
    }
}
