using System;
using System.Collections.Generic;
using Telerik.Security;

namespace Tests.Model
{
	/// <summary>
	/// A stored permission of the old security model: the grants and denies of a role on a TestSecuredItem.
	/// </summary>
	public partial class TestPagePermission : IAccessPermission
	{
		private ISecured parent;

		public ISecured Parent
		{
			get { return parent; }
			set
			{
				parent = value;
				// The parent must be a TestSecuredItem: any other ISecured throws
				// InvalidCastException, and null throws NullReferenceException after parent is
				// already set.
				ItemID = ((TestSecuredItem)value).ID;
			}
		}
	}

	/// <summary>
	/// A secured item of the old model (as the CMS pages are): its permissions per role, its children
	/// under [SecuredAttrebute], which take over the permissions set on it while they inherit them.
	/// </summary>
	public class TestSecuredItem : SecuredBase<TestPagePermission>
	{
		private ISecured<TestPagePermission> parent;
		/// <summary>
		/// A new item inherits the permissions set above it until told otherwise.
		/// </summary>
		private bool inherits = true;
		/// <summary>
		/// Role names are matched regardless of case: "Editors" and "editors" are one entry.
		/// </summary>
		private Dictionary<string, AccessPermission> permissions = new Dictionary<string, AccessPermission>(StringComparer.OrdinalIgnoreCase);
		private List<TestSecuredItem> children = new List<TestSecuredItem>();

		public readonly Guid ID = Guid.NewGuid();

		public override ISecured<TestPagePermission> Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public override bool InheritsPermissions
		{
			get { return inherits; }
			set { inherits = value; }
		}

		public override IDictionary<string, AccessPermission> Permissions
		{
			get { return permissions; }
		}

		[SecuredAttrebute]
		public IList<TestSecuredItem> Children
		{
			get { return children; }
		}

		public TestSecuredItem AddChild()
		{
			TestSecuredItem child = new TestSecuredItem();
			// The child points back at this item and, inheriting by default, takes over the
			// permissions set on it.
			child.parent = this;
			children.Add(child);
			return child;
		}
	}
}
