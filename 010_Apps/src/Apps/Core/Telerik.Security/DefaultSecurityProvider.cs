/*
 * Keeps one SecurityPermission row per secured object ID and role in a database reached through
 * the ORM, and implements the SecurityProvider reads and writes over it. Initialize must run
 * first, since it sets the data provider that every other method uses. Load fetches a single row
 * by its object and role key and is shared by the single-permission read and the bulk write.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Norrinex.ORMapper.Base;
using Telerik.DataAccess;
using Telerik.Security.Permissions;

namespace Telerik.Security
{
	/// <summary>
	/// Stores the permissions in the database of a connection string (connectionStringName),
	/// one SecurityPermission row per object and role.
	/// </summary>
	public class DefaultSecurityProvider : SecurityProvider
	{
		private OdbDataProvider odbProvider;

		public override void Initialize(string name, NameValueCollection config)
		{
			// A missing name falls back to DefaultSecurityProvider, which is also the name the
			// connection is registered under.
			if (String.IsNullOrEmpty(name))
				name = "DefaultSecurityProvider";
			// The mapping assembly is registered, the connection is opened and the schema is
			// upgraded before any query runs.
			DataConnection.Initialize(false, typeof(SecurityPermission).Assembly);
			odbProvider = NorrinexHelper.SetConnection(config["connectionStringName"], name);
			odbProvider.Upgrade();
			// Removed so that only the attributes not yet consumed go on to the base
			// initialization.
			config.Remove("connectionStringName");
			base.Initialize(name, config);
		}

		private SecurityPermission Load(Guid objectId, string role)
		{
			SecurityPermission key = new SecurityPermission();
			key.ObjectID = objectId;
			key.Role = role;
			// Null when no row has this object and role; SetPermissions takes that to mean a new
			// row is needed.
			return (SecurityPermission)OdbClass.LoadByPrimaryKey(key, odbProvider, ObDataCache.Current);
		}

		public override IAccessPermisson GetPermission(Permissions.ISecured securedObject, string role)
		{
			return Load(securedObject.ID, role);
		}

		public override IList GetPermissions(Permissions.ISecured securedObject)
		{
			SecurityPermissionsQuery query = new SecurityPermissionsQuery();
			query.Provider = odbProvider;
			query.AndCondition("ObjectID", QueryCondition.EQ, securedObject.ID);
			query.LoadAll();
			// The loaded query object itself is returned as the list of rows for the object.
			return query;
		}

		public override void SetPermissions(Permissions.ISecured securedObject, int grant, int deny, params string[] roles)
		{
			// All roles go through one transaction with one Commit at the end. New rows are
			// created in it and existing ones joined, and each row gets the same grant and deny
			// masks. With no roles, nothing is created or joined before the commit.
			Transaction tran = new Transaction();
			foreach (string role in roles)
			{
				SecurityPermission permission = Load(securedObject.ID, role);
				if (permission == null)
				{
					permission = new SecurityPermission();
					permission.ObjectID = securedObject.ID;
					permission.Role = role;
					tran.Create(permission, odbProvider);
				}
				else
					tran.Join(permission);
				permission.Grant = grant;
				permission.Deny = deny;
			}
			tran.Commit();
		}
	}
}
