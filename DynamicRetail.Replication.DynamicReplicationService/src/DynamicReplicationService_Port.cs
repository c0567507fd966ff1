namespace DynamicRetail.Replication.DynamicReplicationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService", ConfigurationName="DynamicReplicationService.DynamicReplicationService_Port")]
    public interface DynamicReplicationService_Port {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:CheckForMessages", ReplyAction="*")]
        CheckForMessages_Result CheckForMessages(CheckForMessages request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:CheckForMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckForMessages_Result> CheckForMessagesAsync(CheckForMessages request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:PushMessage", ReplyAction="*")]
        PushMessage_Result PushMessage(PushMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:PushMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<PushMessage_Result> PushMessageAsync(PushMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:PullMessage", ReplyAction="*")]
        PullMessage_Result PullMessage(PullMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:PullMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<PullMessage_Result> PullMessageAsync(PullMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:UpdateMessageStatus", ReplyAction="*")]
        UpdateMessageStatus_Result UpdateMessageStatus(UpdateMessageStatus request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:UpdateMessageStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateMessageStatus_Result> UpdateMessageStatusAsync(UpdateMessageStatus request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:InsertRecord", ReplyAction="*")]
        InsertRecord_Result InsertRecord(InsertRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:InsertRecord", ReplyAction="*")]
        System.Threading.Tasks.Task<InsertRecord_Result> InsertRecordAsync(InsertRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:ModifyRecord", ReplyAction="*")]
        ModifyRecord_Result ModifyRecord(ModifyRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:ModifyRecord", ReplyAction="*")]
        System.Threading.Tasks.Task<ModifyRecord_Result> ModifyRecordAsync(ModifyRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:DeleteRecord", ReplyAction="*")]
        DeleteRecord_Result DeleteRecord(DeleteRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:DeleteRecord", ReplyAction="*")]
        System.Threading.Tasks.Task<DeleteRecord_Result> DeleteRecordAsync(DeleteRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:RenameRecord", ReplyAction="*")]
        RenameRecord_Result RenameRecord(RenameRecord request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:microsoft-dynamics-schemas/codeunit/DynamicReplicationService:RenameRecord", ReplyAction="*")]
        System.Threading.Tasks.Task<RenameRecord_Result> RenameRecordAsync(RenameRecord request);
    }
}
