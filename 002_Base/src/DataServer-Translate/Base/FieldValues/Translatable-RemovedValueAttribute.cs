namespace Norrinex.ORMapper.Base.FieldValueTypes
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), 
	 System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class FV_Errors {
	
		private static System.Resources.ResourceManager resourceMan;
	
		private static System.Globalization.CultureInfo resourceCulture;
		
		internal FV_Errors() {
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Norrinex.ORMapper.Base.FieldValueTypes.FV_Errors", typeof(FV_Errors).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		internal static string errLinkCache {
			get {
				return ResourceManager.GetString("errLinkCache", resourceCulture);
			}
		}  
		
		internal static string errRemovedValue {
			get {
				return ResourceManager.GetString("errRemovedValue", resourceCulture);
			}
		}  
	}
}
