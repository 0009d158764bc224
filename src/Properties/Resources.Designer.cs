namespace Gesture2Launch.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Gesture2Launch.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap button_on_on {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("button_on_on")));
            }
        }
        
        internal static global::System.Drawing.Bitmap button_off_off {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("button_off_off")));
            }
        }
    }
}
