namespace KFdParamBD.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://valrevia", ConfigurationName="ServiceReference.IKFdParamWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKFdParamWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_ApplyUpdates", ReplyAction="http://valrevia/IKFdParamWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_GetRecords", ReplyAction="http://valrevia/IKFdParamWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_DataRequest", ReplyAction="http://valrevia/IKFdParamWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_GetProviderNames", ReplyAction="http://valrevia/IKFdParamWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_GetParams", ReplyAction="http://valrevia/IKFdParamWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_RowRequest", ReplyAction="http://valrevia/IKFdParamWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AS_Execute", ReplyAction="http://valrevia/IKFdParamWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/ProgramLogin", ReplyAction="http://valrevia/IKFdParamWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/Generic", ReplyAction="http://valrevia/IKFdParamWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/BuscarFechaServidor", ReplyAction="http://valrevia/IKFdParamWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/ActualizarSalidas", ReplyAction="http://valrevia/IKFdParamWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/BuscarPathProgramaArreglo", ReplyAction="http://valrevia/IKFdParamWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/GenerarRMT", ReplyAction="http://valrevia/IKFdParamWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/AsignaEmpresa", ReplyAction="http://valrevia/IKFdParamWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://valrevia/IKFdParamWCF/EjecutarSQL", ReplyAction="http://valrevia/IKFdParamWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
