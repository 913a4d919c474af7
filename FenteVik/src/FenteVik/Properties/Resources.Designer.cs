namespace FenteVik.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenteVik.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap ajax_loader {
            get {
                object obj = ResourceManager.GetObject("ajax_loader", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Cross {
            get {
                object obj = ResourceManager.GetObject("Cross", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Form_Icon_16 {
            get {
                object obj = ResourceManager.GetObject("Form_Icon_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NOTICE {
            get {
                return ResourceManager.GetString("NOTICE", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Notification {
            get {
                object obj = ResourceManager.GetObject("Notification", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Notification_Alert {
            get {
                object obj = ResourceManager.GetObject("Notification_Alert", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Notification_Envelop {
            get {
                object obj = ResourceManager.GetObject("Notification_Envelop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_DECRYPT {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_DECRYPT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_DOWNLOAD {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_DOWNLOAD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_INSERTLINK {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_INSERTLINK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_LEVEL116 {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_LEVEL116", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_LEVEL216 {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_LEVEL216", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_LEVEL316 {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_LEVEL316", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_LEVEL416 {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_LEVEL416", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_Login {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_Login", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_SENDING {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_SENDING", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_SOLRIVIK {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_SOLRIVIK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_SUBMITBOX {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_SUBMITBOX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Outlook_Icons_UPLOAD {
            get {
                object obj = ResourceManager.GetObject("Outlook_Icons_UPLOAD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SecuPass {
            get {
                object obj = ResourceManager.GetObject("SecuPass", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SOLRIVIK_Placeholder_Last_Write_Tag {
            get {
                return ResourceManager.GetString("SOLRIVIK_Placeholder_Last_Write_Tag", resourceCulture);
            }
        }
        
        internal static string SOLRIVIK_Placeholder_Length_Tag {
            get {
                return ResourceManager.GetString("SOLRIVIK_Placeholder_Length_Tag", resourceCulture);
            }
        }
        
        internal static string SOLRIVIK_Placeholder_Original_File_Tag {
            get {
                return ResourceManager.GetString("SOLRIVIK_Placeholder_Original_File_Tag", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Submitbox {
            get {
                object obj = ResourceManager.GetObject("Submitbox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Tag_End {
            get {
                return ResourceManager.GetString("Tag_End", resourceCulture);
            }
        }
        
        internal static string Tag_Start_Close {
            get {
                return ResourceManager.GetString("Tag_Start_Close", resourceCulture);
            }
        }
        
        internal static string Tag_Start_Open {
            get {
                return ResourceManager.GetString("Tag_Start_Open", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Tick {
            get {
                object obj = ResourceManager.GetObject("Tick", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
