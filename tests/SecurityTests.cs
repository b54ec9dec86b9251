/*
 * Runs three xUnit tests of users, roles and permissions, each handing a private static scenario
 * to HostedSite.Run. Every scenario first calls Users, which makes the editor and admin accounts
 * and their roles only where they are missing. LogIn then swaps the thread's principal, so each
 * later demand is checked against that user's roles. The old-model scenario stores grants and
 * denies per item and role and loads them back from the database. The new-model one keeps them in
 * a SecurityManager, and SecuredRoot reads them from it on every access to its Permissions.
 */
using System;
using System.Collections.Generic;
using SecurityException = System.Security.SecurityException;
using System.Security.Principal;
using System.Threading;
using System.Web.Security;
using Norrinex.ORMapper.Base;
using Telerik.Security;
using Telerik.Security.Permissions;
using Tests.Model;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The security model (010) in an ASP.NET application (HostedSite, tests/Site/web.config): users and roles
	/// of the Telerik membership and role providers, permissions of the old model (stored per item and role,
	/// pushed to children through [SecuredAttrebute]) and of the new one (stored by the security provider).
	/// </summary>
	[Collection("PostgreSQL")]
	public class SecurityTests
	{
		/// <summary>
		/// Each value is a single bit, so rights combine with | (View | Modify is 5) and one right
		/// is picked out of a grant with &amp;.
		/// </summary>
		private const int View = 1, Modify = 4, Delete = 8;

		[Fact]
		public void OldModelPermissionsAreInheritedStoredAndDemanded()
		{
			HostedSite.Run(OldModel);
		}

		[Fact]
		public void NewModelPermissionsAreStoredByTheSecurityProviderAndDemanded()
		{
			HostedSite.Run(NewModel);
		}

		[Fact]
		public void UserManagerKeepsTheUnrestrictedUsersAndRoles()
		{
			HostedSite.Run(UnrestrictedRules);
		}

		/// <summary>
		/// The user editor in the role Editors, admin in the unrestricted role Administrators.
		/// </summary>
		private static UserManager Users()
		{
			UserManager users = UserManager.Default;
			foreach (string[] account in new[] { new[] { "editor", "Editors" }, new[] { "admin", "Administrators" } })
			{
				// Each step checks before it creates, so a later test on the same database finds
				// the accounts already there and the method changes nothing.
				if (!users.RoleExists(account[1]))
					users.CreateRole(account[1]);
				if (users.GetUser(account[0]) == null)
					users.CreateUser(account[0], "secret1", account[0] + "@example.com");
				// Checked separately, so a user left over without its role still gets it.
				if (!users.IsUserInRole(account[0], account[1]))
					users.AddUserToRole(account[0], account[1]);
			}
			return users;
		}

		private static void LogIn(string user)
		{
			// Demands read Thread.CurrentPrincipal, and a RolePrincipal asks the role provider for
			// the identity's roles, so switching users needs only a new principal.
			Thread.CurrentPrincipal = new RolePrincipal(new GenericIdentity(user));
		}

		private static void OldModel()
		{
			Users();
			// The test model is registered before the schema upgrade so that the upgrade covers
			// its tables, which the items and permission rows below are saved into.
			TestModel.Register();
			OdbDataProvider.GetProvider("").Upgrade();

			TestSecuredItem root = new TestSecuredItem();
			TestSecuredItem child = root.AddChild();
			TestSecuredItem own = root.AddChild();
			// Cleared before the root's permissions are set, so they are not pushed to this child,
			// while the other child keeps inheriting them.
			own.InheritsPermissions = false;
			// Grants View | Modify (5) and denies Delete (8) to Editors on the root.
			root.SetPermissions(View | Modify, Delete, "Editors");

			// stored for the root and the child that inherits, not for the other
			Assert.Equal(Modify, child.Permissions["Editors"].Grant & Modify);
			Assert.False(own.Permissions.ContainsKey("Editors"));
			TestPagePermission key = new TestPagePermission();
			key.ID = ((TestPagePermission)child.Permissions["Editors"].StoredPermisson).ID;
			// A fresh cache makes this a read from the database, so the item ID and the deny are
			// the stored values, not the object held in memory.
			TestPagePermission stored = (TestPagePermission)OdbClass.LoadByPrimaryKey(key, OdbDataProvider.GetProvider(""), new ObDataCache());
			Assert.Equal(child.ID, stored.ItemID);
			Assert.Equal(Delete, stored.Deny);

			LogIn("editor");
			// CheckDemand answers with a bool; the editor holds View and Modify on the inheriting
			// child but nothing on the child that does not inherit.
			Assert.True(new AccessPermission(child, View | Modify).CheckDemand());
			Assert.False(new AccessPermission(own, View).CheckDemand());
			// Demand throws where CheckDemand would return false; Delete is denied to Editors.
			Assert.Throws<SecurityException>(() => new AccessPermission(child, Delete).Demand());
			LogIn("admin");
			// Nothing is stored for Administrators on this item, yet the demand must not throw
			// because the role is unrestricted.
			new AccessPermission(own, Delete).Demand();
		}

		private static void NewModel()
		{
			Users();
			SecurityManager security = new SecurityManager();
			SecuredRoot root = new SecuredRoot(security);
			// Grant and deny are handed to the security manager, which stores them for the root's
			// ID and role.
			security.SetPermissions(root, CrudRights.View | CrudRights.Create, CrudRights.Delete, "Editors");

			IAccessPermisson stored = security.GetPermission(root, "Editors");
			Assert.Equal(CrudRights.View | CrudRights.Create, stored.Grant);
			Assert.Equal(CrudRights.Delete, stored.Deny);
			// One role was set, so exactly one stored entry is expected.
			Assert.Single(security.GetPermissions(root));

			LogIn("editor");
			// The test expects Permission.Write to be met by the View | Create grant, while
			// Modify, never granted, is not.
			Assert.True(new ApplicationPermission(root, Permission.Write).CheckDemand());
			Assert.False(new ApplicationPermission(root, CrudRights.Modify).CheckDemand());
			Assert.Throws<SecurityException>(() => new ApplicationPermission(root, CrudRights.Delete).Demand());
			LogIn("admin");
			// Admin is in the unrestricted role, so the Delete denied to Editors does not stop the
			// demand that follows.
			Assert.True(SecurityManager.IsCurrentUserUnrestricted());
			new ApplicationPermission(root, CrudRights.Delete).Demand();
		}

		private static void UnrestrictedRules()
		{
			UserManager users = Users();
			// Each of these would take the only member away from the unrestricted role or remove
			// the role itself, so UserManager throws.
			Assert.Throws<InvalidOperationException>(() => users.DeleteUser("admin"));
			Assert.Throws<InvalidOperationException>(() => users.DeleteRole("Administrators"));
			Assert.Throws<InvalidOperationException>(() => users.RemoveUserFromRole("admin", "Administrators"));

			// with a second administrator one of them may leave the role
			if (users.GetUser("admin2") == null)
				users.CreateUser("admin2", "secret2", "admin2@example.com");
			// With admin2 added the role has two members, so one may leave and then be deleted;
			// admin keeps the role.
			users.AddUserToRole("admin2", "Administrators");
			users.RemoveUserFromRole("admin2", "Administrators");
			Assert.True(users.DeleteUser("admin2"));
			Assert.True(users.IsUserInRole("admin", "Administrators"));
		}

		/// <summary>
		/// A secured object of the new model, its permissions kept by the security provider (as the
		/// generic content module's GlobalPermissions are).
		/// </summary>
		private class SecuredRoot : Telerik.Security.Permissions.ISecured
		{
			private readonly SecurityManager security;
			/// <summary>
			/// A new Guid per instance, so each root's permissions at the provider are its own.
			/// </summary>
			private readonly Guid id = Guid.NewGuid();

			public SecuredRoot(SecurityManager security)
			{
				this.security = security;
			}

			public Guid ID { get { return id; } }
			public string SecurityProviderName { get { return security.Provider.Name; } }
			/// <summary>
			/// Neither inheritance nor a parent: the setters drop their values, so permissions come
			/// from the provider alone.
			/// </summary>
			public bool InheritsPermissions { get { return false; } set { } }
			public Telerik.Security.Permissions.ISecured Parent { get { return null; } set { } }
			public Rights GetRights() { return CrudRights.Instance; }

			/// <summary>
			/// Unions over the given roles: an unrestricted role adds an unrestricted permission,
			/// and a role with a stored entry adds its grant and deny. With no roles, or none
			/// stored, the empty permission comes back.
			/// </summary>
			public ApplicationPermission GetPermission(params string[] roles)
			{
				ApplicationPermission permission = new ApplicationPermission();
				foreach (string role in roles)
				{
					if (security.IsRoleUnrestricted(role))
						permission = permission.Union(new ApplicationPermission(System.Security.Permissions.PermissionState.Unrestricted));
					ApplicationPermission held;
					if (Permissions.TryGetValue(role, out held))
						permission = permission.Union(held);
				}
				return permission;
			}

			public void SetPermissions(int grant, int deny, params string[] roles)
			{
				security.SetPermissions(this, grant, deny, roles);
			}

			public IDictionary<string, ApplicationPermission> Permissions
			{
				// Built anew from the provider on every read, so changes to the returned
				// dictionary are not kept; two entries for one role would make Add throw.
				get
				{
					Dictionary<string, ApplicationPermission> permissions = new Dictionary<string, ApplicationPermission>();
					foreach (IAccessPermisson stored in security.GetPermissions(this))
						permissions.Add(stored.Role, new ApplicationPermission(stored.Grant, stored.Deny));
					return permissions;
				}
			}
		}
	}
}
