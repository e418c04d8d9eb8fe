namespace Solrator.Properties {
    /// <summary>
    /// A strongly-typed resource class, for looking up the images in Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Solrator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap filenew {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("filenew", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap fileopen {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("fileopen", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap filesave {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("filesave", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap filesaveas {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("filesaveas", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap excel {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("excel", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_undo {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_undo", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_redo {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_redo", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_cut {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_cut", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_copy {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_copy", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_paste {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_paste", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap edit_delete {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("edit_delete", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap columns32 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("columns32", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap gtk_refresh {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("gtk_refresh", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap help_browser {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("help_browser", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap AddTableHS {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("AddTableHS", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap go_last {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("go_last", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap go_first {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("go_first", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap go_next {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("go_next", resourceCulture)));
            }
        }
        
        internal static System.Drawing.Bitmap go_previous {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("go_previous", resourceCulture)));
            }
        }
    }
}
