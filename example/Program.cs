// A workflow host's part: runs CreateTransferRequest on a transfer and prints what it returns.
using System;
using System.Activities;
using System.Collections.Generic;

using BMS.Facade.Data;
using BMS.Workflows.CustomActivities;
using MinoTia.HL7.ITS;

IDictionary<string, object> outputs = WorkflowInvoker.Invoke(
    new CreateTransferRequest(), new Dictionary<string, object> { ["TransferRequest"] = new Transfer() });

var id = (II)outputs["TransferRequestId"];
Console.WriteLine($"Transfer request {id.root} {id.extension} stored by workflow {outputs["WorkflowId"]}");
