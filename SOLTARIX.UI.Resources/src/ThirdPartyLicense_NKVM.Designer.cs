namespace SOLTARIX.UI.Resources {
    /// <summary>
    ///   Klasa, która umożliwia sprawdzanie ciągów, wyszukiwanie w wykazie
    ///   konkretnych zasobów język itd.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie przez klasę StronglyTypedResourceBuilder
    // za pomocą narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, należy edytować plik ResX, a następnie ponownie uruchomić narzędzie ResGen
    // z opcją /str lub ponownie utworzyć projekt programu VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ThirdPartyLicense_NKVM {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public ThirdPartyLicense_NKVM() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager używanej przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SOLTARIX.UI.Resources.ThirdPartyLicense_NKVM", typeof(ThirdPartyLicense_NKVM).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów, używając tej klasy wyszukiwania zasobów typu fortytypowanego.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Content1 {
            get {
                return ResourceManager.GetString("Content1", resourceCulture);
            }
        }
        
        public static string Content10 {
            get {
                return ResourceManager.GetString("Content10", resourceCulture);
            }
        }
        
        public static string Content11 {
            get {
                return ResourceManager.GetString("Content11", resourceCulture);
            }
        }
        
        public static string Content12 {
            get {
                return ResourceManager.GetString("Content12", resourceCulture);
            }
        }
        
        public static string Content13 {
            get {
                return ResourceManager.GetString("Content13", resourceCulture);
            }
        }
        
        public static string Content14 {
            get {
                return ResourceManager.GetString("Content14", resourceCulture);
            }
        }
        
        public static string Content15 {
            get {
                return ResourceManager.GetString("Content15", resourceCulture);
            }
        }
        
        public static string Content16 {
            get {
                return ResourceManager.GetString("Content16", resourceCulture);
            }
        }
        
        public static string Content17 {
            get {
                return ResourceManager.GetString("Content17", resourceCulture);
            }
        }
        
        public static string Content18 {
            get {
                return ResourceManager.GetString("Content18", resourceCulture);
            }
        }
        
        public static string Content19 {
            get {
                return ResourceManager.GetString("Content19", resourceCulture);
            }
        }
        
        public static string Content2 {
            get {
                return ResourceManager.GetString("Content2", resourceCulture);
            }
        }
        
        public static string Content20 {
            get {
                return ResourceManager.GetString("Content20", resourceCulture);
            }
        }
        
        public static string Content21 {
            get {
                return ResourceManager.GetString("Content21", resourceCulture);
            }
        }
        
        public static string Content22 {
            get {
                return ResourceManager.GetString("Content22", resourceCulture);
            }
        }
        
        public static string Content23 {
            get {
                return ResourceManager.GetString("Content23", resourceCulture);
            }
        }
        
        public static string Content24 {
            get {
                return ResourceManager.GetString("Content24", resourceCulture);
            }
        }
        
        public static string Content25 {
            get {
                return ResourceManager.GetString("Content25", resourceCulture);
            }
        }
        
        public static string Content26 {
            get {
                return ResourceManager.GetString("Content26", resourceCulture);
            }
        }
        
        public static string Content27 {
            get {
                return ResourceManager.GetString("Content27", resourceCulture);
            }
        }
        
        public static string Content3 {
            get {
                return ResourceManager.GetString("Content3", resourceCulture);
            }
        }
        
        public static string Content4 {
            get {
                return ResourceManager.GetString("Content4", resourceCulture);
            }
        }
        
        public static string Content5 {
            get {
                return ResourceManager.GetString("Content5", resourceCulture);
            }
        }
        
        public static string Content6 {
            get {
                return ResourceManager.GetString("Content6", resourceCulture);
            }
        }
        
        public static string Content7 {
            get {
                return ResourceManager.GetString("Content7", resourceCulture);
            }
        }
        
        public static string Content8 {
            get {
                return ResourceManager.GetString("Content8", resourceCulture);
            }
        }
        
        public static string Content9 {
            get {
                return ResourceManager.GetString("Content9", resourceCulture);
            }
        }
        
        public static string Title1 {
            get {
                return ResourceManager.GetString("Title1", resourceCulture);
            }
        }
        
        public static string Title10 {
            get {
                return ResourceManager.GetString("Title10", resourceCulture);
            }
        }
        
        public static string Title11 {
            get {
                return ResourceManager.GetString("Title11", resourceCulture);
            }
        }
        
        public static string Title12 {
            get {
                return ResourceManager.GetString("Title12", resourceCulture);
            }
        }
        
        public static string Title13 {
            get {
                return ResourceManager.GetString("Title13", resourceCulture);
            }
        }
        
        public static string Title14 {
            get {
                return ResourceManager.GetString("Title14", resourceCulture);
            }
        }
        
        public static string Title15 {
            get {
                return ResourceManager.GetString("Title15", resourceCulture);
            }
        }
        
        public static string Title16 {
            get {
                return ResourceManager.GetString("Title16", resourceCulture);
            }
        }
        
        public static string Title17 {
            get {
                return ResourceManager.GetString("Title17", resourceCulture);
            }
        }
        
        public static string Title18 {
            get {
                return ResourceManager.GetString("Title18", resourceCulture);
            }
        }
        
        public static string Title19 {
            get {
                return ResourceManager.GetString("Title19", resourceCulture);
            }
        }
        
        public static string Title2 {
            get {
                return ResourceManager.GetString("Title2", resourceCulture);
            }
        }
        
        public static string Title20 {
            get {
                return ResourceManager.GetString("Title20", resourceCulture);
            }
        }
        
        public static string Title21 {
            get {
                return ResourceManager.GetString("Title21", resourceCulture);
            }
        }
        
        public static string Title22 {
            get {
                return ResourceManager.GetString("Title22", resourceCulture);
            }
        }
        
        public static string Title23 {
            get {
                return ResourceManager.GetString("Title23", resourceCulture);
            }
        }
        
        public static string Title24 {
            get {
                return ResourceManager.GetString("Title24", resourceCulture);
            }
        }
        
        public static string Title25 {
            get {
                return ResourceManager.GetString("Title25", resourceCulture);
            }
        }
        
        public static string Title26 {
            get {
                return ResourceManager.GetString("Title26", resourceCulture);
            }
        }
        
        public static string Title27 {
            get {
                return ResourceManager.GetString("Title27", resourceCulture);
            }
        }
        
        public static string Title3 {
            get {
                return ResourceManager.GetString("Title3", resourceCulture);
            }
        }
        
        public static string Title4 {
            get {
                return ResourceManager.GetString("Title4", resourceCulture);
            }
        }
        
        public static string Title5 {
            get {
                return ResourceManager.GetString("Title5", resourceCulture);
            }
        }
        
        public static string Title6 {
            get {
                return ResourceManager.GetString("Title6", resourceCulture);
            }
        }
        
        public static string Title7 {
            get {
                return ResourceManager.GetString("Title7", resourceCulture);
            }
        }
        
        public static string Title8 {
            get {
                return ResourceManager.GetString("Title8", resourceCulture);
            }
        }
        
        public static string Title9 {
            get {
                return ResourceManager.GetString("Title9", resourceCulture);
            }
        }
    }
}
