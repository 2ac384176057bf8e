#pragma warning disable 1591

namespace OzMX.MXService {
    using System.Runtime.Serialization;
    using System;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="OzDevAgentWeb", Namespace="http://schemas.datacontract.org/2004/07/OzMatrixService")]
    public partial class OzDevAgentWeb : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OzMatrixData.OzDevConnectionState ConnectionStateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid DevIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DevNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private AVORS.OzData.LaserType DevTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LidarWare.Tools.GeoLocation LocationField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public OzMatrixData.OzDevConnectionState ConnectionState {
            get {
                return this.ConnectionStateField;
            }
            set {
                if ((this.ConnectionStateField.Equals(value) != true)) {
                    this.ConnectionStateField = value;
                    this.RaisePropertyChanged("ConnectionState");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid DevID {
            get {
                return this.DevIDField;
            }
            set {
                if ((this.DevIDField.Equals(value) != true)) {
                    this.DevIDField = value;
                    this.RaisePropertyChanged("DevID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DevName {
            get {
                return this.DevNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DevNameField, value) != true)) {
                    this.DevNameField = value;
                    this.RaisePropertyChanged("DevName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AVORS.OzData.LaserType DevType {
            get {
                return this.DevTypeField;
            }
            set {
                if ((this.DevTypeField.Equals(value) != true)) {
                    this.DevTypeField = value;
                    this.RaisePropertyChanged("DevType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LidarWare.Tools.GeoLocation Location {
            get {
                return this.LocationField;
            }
            set {
                if ((object.ReferenceEquals(this.LocationField, value) != true)) {
                    this.LocationField = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MXService.IOzDevRemoterService", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IOzDevRemoterService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOzDevRemoterService/WebLogin", ReplyAction="http://tempuri.org/IOzDevRemoterService/WebLoginResponse")]
        bool WebLogin(string loginName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOzDevRemoterService/Login", ReplyAction="http://tempuri.org/IOzDevRemoterService/LoginResponse")]
        bool Login(string loginName, string password);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/AccessLidar", ReplyAction="http://tempuri.org/IOzDevRemoterService/AccessLidarResponse")]
        AVORS.OzData.OzLidarBasicInfo AccessLidar(string devName, int accType);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/WebAccessOzDevs", ReplyAction="http://tempuri.org/IOzDevRemoterService/WebAccessOzDevsResponse")]
        OzDevAgentWeb[] WebAccessOzDevs(int accType, System.Nullable<OzMatrixData.OzDevConnectionState> state);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetConnectingState", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetConnectingStateResponse")]
        OzMatrixData.OzDevConnectionState GetConnectingState();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetComputeParam", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetComputeParamResponse")]
        AVORS.OzData.OzComputeParam GetComputeParam(System.Nullable<System.DateTime> dt);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/StartAcquisition", ReplyAction="http://tempuri.org/IOzDevRemoterService/StartAcquisitionResponse")]
        int StartAcquisition(AVORS.OzData.OZAcqSetting acqParams);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/StopAcquisition", ReplyAction="http://tempuri.org/IOzDevRemoterService/StopAcquisitionResponse")]
        void StopAcquisition();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetAcquisitionSetting", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetAcquisitionSettingResponse")]
        AVORS.OzData.OZAcqSetting GetAcquisitionSetting();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetRunningParameter", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetRunningParameterResponse")]
        AVORS.OzDCUData.DeviceRunningParameter GetRunningParameter();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetAcquisitionState", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetAcquisitionStateResponse")]
        AVORS.OzDCUData.AcquisitionState GetAcquisitionState();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetItemsState", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetItemsStateResponse")]
        AVORS.OzDCUData.OzDeviceItemState[] GetItemsState();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetLaserStatus", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetLaserStatusResponse")]
        AVORS.OzDCUData.LaserStatuCollection GetLaserStatus();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetSailings", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetSailingsResponse")]
        LidarWare.Tools.Sailing[] GetSailings(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/BeginQueryOzRawData", ReplyAction="http://tempuri.org/IOzDevRemoterService/BeginQueryOzRawDataResponse")]
        void BeginQueryOzRawData(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetNextOzRawData", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetNextOzRawDataResponse")]
        AVORS.OzDCUData.OzDataRawBin GetNextOzRawData(LidarWare.Tools.BoundType bound);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/BeginQueryLidarStateData", ReplyAction="http://tempuri.org/IOzDevRemoterService/BeginQueryLidarStateDataResponse")]
        void BeginQueryLidarStateData(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetNextLidarStateData", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetNextLidarStateDataResponse")]
        AVORS.OzDCUData.LidarStateData GetNextLidarStateData(LidarWare.Tools.BoundType bound);
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/Logout", ReplyAction="http://tempuri.org/IOzDevRemoterService/LogoutResponse")]
        void Logout();
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/GetLaserType", ReplyAction="http://tempuri.org/IOzDevRemoterService/GetLaserTypeResponse")]
        AVORS.OzData.LaserType GetLaserType();
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/TuningCrystalAsync", ReplyAction="http://tempuri.org/IOzDevRemoterService/TuningCrystalAsyncResponse")]
        void TuningCrystalAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/AbortTuningCrystal", ReplyAction="http://tempuri.org/IOzDevRemoterService/AbortTuningCrystalResponse")]
        void AbortTuningCrystal();
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/DoAPM", ReplyAction="http://tempuri.org/IOzDevRemoterService/DoAPMResponse")]
        int DoAPM();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, Action="http://tempuri.org/IOzDevRemoterService/UploadDefaultAlgrithmParams", ReplyAction="http://tempuri.org/IOzDevRemoterService/UploadDefaultAlgrithmParamsResponse")]
        bool UploadDefaultAlgrithmParams(AVORS.OzData.OzComputeParam param);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OzDevRemoterServiceClient : System.ServiceModel.ClientBase<IOzDevRemoterService>, IOzDevRemoterService {
        
        public OzDevRemoterServiceClient() {
        }
        
        public OzDevRemoterServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OzDevRemoterServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OzDevRemoterServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OzDevRemoterServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool WebLogin(string loginName, string password) {
            return base.Channel.WebLogin(loginName, password);
        }
        
        public bool Login(string loginName, string password) {
            return base.Channel.Login(loginName, password);
        }
        
        public AVORS.OzData.OzLidarBasicInfo AccessLidar(string devName, int accType) {
            return base.Channel.AccessLidar(devName, accType);
        }
        
        public OzDevAgentWeb[] WebAccessOzDevs(int accType, System.Nullable<OzMatrixData.OzDevConnectionState> state) {
            return base.Channel.WebAccessOzDevs(accType, state);
        }
        
        public OzMatrixData.OzDevConnectionState GetConnectingState() {
            return base.Channel.GetConnectingState();
        }
        
        public AVORS.OzData.OzComputeParam GetComputeParam(System.Nullable<System.DateTime> dt) {
            return base.Channel.GetComputeParam(dt);
        }
        
        public int StartAcquisition(AVORS.OzData.OZAcqSetting acqParams) {
            return base.Channel.StartAcquisition(acqParams);
        }
        
        public void StopAcquisition() {
            base.Channel.StopAcquisition();
        }
        
        public AVORS.OzData.OZAcqSetting GetAcquisitionSetting() {
            return base.Channel.GetAcquisitionSetting();
        }
        
        public AVORS.OzDCUData.DeviceRunningParameter GetRunningParameter() {
            return base.Channel.GetRunningParameter();
        }
        
        public AVORS.OzDCUData.AcquisitionState GetAcquisitionState() {
            return base.Channel.GetAcquisitionState();
        }
        
        public AVORS.OzDCUData.OzDeviceItemState[] GetItemsState() {
            return base.Channel.GetItemsState();
        }
        
        public AVORS.OzDCUData.LaserStatuCollection GetLaserStatus() {
            return base.Channel.GetLaserStatus();
        }
        
        public LidarWare.Tools.Sailing[] GetSailings(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound) {
            return base.Channel.GetSailings(dtFrom, dtTo, bound);
        }
        
        public void BeginQueryOzRawData(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound) {
            base.Channel.BeginQueryOzRawData(dtFrom, dtTo, bound);
        }
        
        public AVORS.OzDCUData.OzDataRawBin GetNextOzRawData(LidarWare.Tools.BoundType bound) {
            return base.Channel.GetNextOzRawData(bound);
        }
        
        public void BeginQueryLidarStateData(System.DateTime dtFrom, System.DateTime dtTo, LidarWare.Tools.BoundType bound) {
            base.Channel.BeginQueryLidarStateData(dtFrom, dtTo, bound);
        }
        
        public AVORS.OzDCUData.LidarStateData GetNextLidarStateData(LidarWare.Tools.BoundType bound) {
            return base.Channel.GetNextLidarStateData(bound);
        }
        
        public void Logout() {
            base.Channel.Logout();
        }
        
        public AVORS.OzData.LaserType GetLaserType() {
            return base.Channel.GetLaserType();
        }
        
        public void TuningCrystalAsync() {
            base.Channel.TuningCrystalAsync();
        }
        
        public void AbortTuningCrystal() {
            base.Channel.AbortTuningCrystal();
        }
        
        public int DoAPM() {
            return base.Channel.DoAPM();
        }
        
        public bool UploadDefaultAlgrithmParams(AVORS.OzData.OzComputeParam param) {
            return base.Channel.UploadDefaultAlgrithmParams(param);
        }
    }
}
