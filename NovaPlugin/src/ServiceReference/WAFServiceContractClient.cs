namespace NovaPlugin.ServiceReference {
    
    // The client the plug-ins create; in the generated style of Reference.cs, with the operations they call.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WAFServiceContractClient : System.ServiceModel.ClientBase<WAFServiceContract> {
        
        public WAFServiceContractClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public string UpdatePreset(Preset preset, string oemID) {
            return base.Channel.UpdatePreset(preset, oemID);
        }
        
        public Preset GetPreset(System.Guid id, string oemID) {
            return base.Channel.GetPreset(id, oemID);
        }
        
        public System.Collections.ObjectModel.Collection<Preset> GetAllChildren(System.Guid parentId, string oemID) {
            return base.Channel.GetAllChildren(parentId, oemID);
        }
    }
}
