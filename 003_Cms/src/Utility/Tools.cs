/*
 * Shared helpers for the CMS web UI. One set builds RequiredFieldValidators with shared defaults:
 * an empty tooltip and "*" as the message. The other decides whether the current user may work
 * with a module.
 */
using System.Web;
using Telerik;
using Telerik.Web.UI;
using Telerik.Security.Permissions;
using System.Web.Security;
using Telerik.Cms.Resources;

namespace Telerik.Cms.Web.UI
{
	internal class Util
	{
		internal static System.Web.UI.WebControls.RequiredFieldValidator CreateRequiredFieldValidator(string id, string validationGroup, System.Web.UI.Control controlToValidate)
		{
			return CreateRequiredFieldValidator(id, validationGroup, controlToValidate, string.Empty);
		}
		internal static System.Web.UI.WebControls.RequiredFieldValidator CreateRequiredFieldValidator(string id, string validationGroup, System.Web.UI.Control controlToValidate, string tooltip)
		{			
			return CreateRequiredFieldValidator(id, validationGroup, controlToValidate, tooltip, "*");
		}
		/// <summary>
		/// The validator points at controlToValidate.ID, so the target needs its ID set before this
		/// call.
		/// </summary>
		internal static System.Web.UI.WebControls.RequiredFieldValidator CreateRequiredFieldValidator(string id, string validationGroup, System.Web.UI.Control controlToValidate, string tooltip, string message)
		{
			return new System.Web.UI.WebControls.RequiredFieldValidator
			{
				ID = id,
				CssClass = "validator",
				ControlToValidate = controlToValidate.ID,
				ValidationGroup = validationGroup,
				Display = System.Web.UI.WebControls.ValidatorDisplay.Static,
				Text = message,
				ToolTip = tooltip
			};
		}
		
		/// <summary>
		/// A module that is not ISecuredModule always passes. A secured module passes as soon as
		/// one security root has a non-empty Rights set and grants Write. Roots with no rights
		/// entries are skipped, and zero roots means false.
		/// </summary>
		internal static bool CheckMinimalPermissions(IModule module)
		{
			if (module is ISecuredModule)
			{
				ISecuredModule securedModule = (ISecuredModule)module;

				foreach (ISecured secured in securedModule.SecurityRoots.Values)
				{
					Rights r = secured.GetRights();
					if (r.Keys.Count > 0)
					{
						ApplicationPermission p = new ApplicationPermission(secured, Permission.Write);
						if (p.CheckDemand())
							return true;
					}
				}
				return false;
			}
			else
				return true;
		}
	}
}
