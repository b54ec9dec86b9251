/*
 * Provides an ASP.NET composite control for administering membership users and their roles,
 * showing one of three views at a time: a paged user list, a user insert/edit form, or a roles
 * grid. The Mode property selects the view. Changing Mode marks the child controls for rebuilding,
 * and CreateChildControls then builds only that view's container from either a user-supplied
 * template or a built-in default. Mode, provider name, user name and role filter live in control
 * state across postbacks. Commands from template buttons, grids and an optional attached command
 * panel go to handlers that call UserManager, set errorMessage and rebind. OnPreRender then shows
 * any error and wires the client checkbox script.
 */
using DA = Telerik.DataAccess;
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Framework;
using Telerik.Security;
using System.Globalization;
using System.Web.Security;
using System.Web.UI;
using Telerik.WebControls;
using WC = System.Web.UI.WebControls;
using HC = System.Web.UI.HtmlControls;

namespace Telerik.Security.WebControls
{
    /// <summary>
    /// The one public entry point for hosting pages. They set templates or template paths,
    /// optionally attach a command panel, and drive it through Mode, UserName, DisplayAll and
    /// FindUsersByRole. Its rendered outer tag is a div (see TagKey).
    /// </summary>
    [System.ComponentModel.Bindable(false)]
    [System.Web.UI.ToolboxData("<{0}:ManageUsers runat=server></{0}:ManageUsers>")]
    [System.Web.AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
    public class ManageUsers : System.Web.UI.WebControls.CompositeControl
    {
        /// <summary>
        /// CreateChildControls maps List to CreateListView, Insert and Edit to CreateEditView, and
        /// Roles to CreateRolesView. Insert and Edit share one container, and inside CreateEditView
        /// the mode chooses the insert or edit template.
        /// </summary>
        public enum Modes
        {
            List,
            Insert,
            Edit,
            Roles
        }

        /// <summary>
        /// The names ByUserName and ByEmail become the values of the search field's items in
        /// CreateListView. listCnt_Command compares the selected value against those exact strings,
        /// so renaming a member changes which search branch is taken.
        /// </summary>
        public enum FilterMode
        {
            NotSet = 0,
            ByUserName = 1,
            ByEmail = 2,
            All = 3
        }

        #region Containers

        /// <summary>
        /// Wraps the list view. Its accessors look up controls by ID inside whatever template was
        /// instantiated into it, then cache what they find so repeated access is cheap.
        /// </summary>
        public class ListContainer : Telerik.Web.UI.GenericContainer<ManageUsers>
        {
            /// <summary>
            /// Set once LoadOptialnalControls has run. The three optional lookups (search field,
            /// search words, alphabet) therefore happen once per container even when they find
            /// nothing, whereas the null-check caches elsewhere retry on every access while the
            /// result is null.
            /// </summary>
            private bool optianlLoaded;
            private WC.ListControl searchField;
            private IEditableTextControl searchWords;
            private AlphabetLinks alphabet;
            private WC.IButtonControl unassignSelectedBtn;
            private WC.IButtonControl deleteSelectedBtn;
            private WC.ListControl actionsList;
            private WC.GridView grid;
            private HC.HtmlGenericControl gridActionsPanel;

            public ListContainer(ManageUsers owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Cached after the first successful lookup. CreateListView, OnPreRender,
            /// GetSelectedUsers and BindUsers all go through this property, so they share the same
            /// grid instance.
            /// </summary>
            public WC.GridView Grid
            {
                get
                {
                    if (grid == null)
                        grid = FindRequiredControl<WC.GridView>();
                    return grid;
                }
            }

            /// <summary>
            /// Optional drop-down for bulk role assignment. It is null when the template has no
            /// control with ID actionsList, and callers check for null before use.
            /// </summary>
            public WC.ListControl ActionsList
            {
                get
                {
                    if (actionsList == null)
                        actionsList = FindOptionalControl<WC.ListControl>("actionsList");
                    return actionsList;
                }
            }

            /// <summary>
            /// Looked up by interface, so any button type implementing IButtonControl with ID
            /// unassignSelected qualifies. CreateListView and BindUsers toggle its visibility based
            /// on the current role filter.
            /// </summary>
            public WC.IButtonControl UnassignSelectedBtn
            {
                get
                {
                    if (unassignSelectedBtn == null)
                        unassignSelectedBtn = (WC.IButtonControl)FindControl(typeof(WC.IButtonControl), "unassignSelected", false);
                    return unassignSelectedBtn;
                }
            }

            public WC.IButtonControl DeleteSelectedBtn
            {
                get
                {
                    if (deleteSelectedBtn == null)
                        deleteSelectedBtn = (WC.IButtonControl)FindControl(typeof(WC.IButtonControl), "deleteSelected", false);
                    return deleteSelectedBtn;
                }
            }

            public WC.ListControl SerachField
            {
                get
                {
                    if (!optianlLoaded)
                        LoadOptialnalControls();
                    return searchField;
                }
            }

            public IEditableTextControl SearchWords
            {
                get
                {
                    if (!optianlLoaded)
                        LoadOptialnalControls();
                    return searchWords;
                }
            }

            public AlphabetLinks Alphabet
            {
                get
                {
                    if (!optianlLoaded)
                        LoadOptialnalControls();
                    return alphabet;
                }
            }

            /// <summary>
            /// Search is offered only when the template supplies a searchWords text control.
            /// CreateListView uses this to decide whether to fill the search field and hook the
            /// alphabet, and listCnt_Command ignores Search commands when it is false.
            /// </summary>
            public bool CanSearch
            {
                get
                {
                    if (!optianlLoaded)
                        LoadOptialnalControls();
                    return SearchWords != null;
                }
            }

            /// <summary>
            /// OnPreRender shows the groupActions panel when the grid has rows and hides it
            /// otherwise. Templates without that element are unaffected.
            /// </summary>
            public void DisplayActionsPanel(bool visible)
            {
                HC.HtmlGenericControl panel = FindOptionalControl<HC.HtmlGenericControl>("groupActions");
                if (panel != null)
                {
                    panel.Visible = visible;
                }
            }

            /// <summary>
            /// Does nothing when the template has no gridTitle element, so callers may set titles
            /// unconditionally.
            /// </summary>
            public void SetGridTitle(string title)
            {
                HC.HtmlGenericControl ctrl = FindOptionalControl<HC.HtmlGenericControl>("gridTitle");
                if (ctrl != null)
                {
                    ctrl.InnerText = title;
                }
            }

            /// <summary>
            /// Loads all three optional controls together and records that it ran, so later
            /// accessors return the cached (possibly null) results.
            /// </summary>
            private void LoadOptialnalControls()
            {
                if (!optianlLoaded)
                {
                    searchField = FindOptionalControl<WC.ListControl>("searchField");
                    searchWords = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "searchWords", false);
                    alphabet = (AlphabetLinks)FindControl(typeof(AlphabetLinks), "alphabet", false);
                    optianlLoaded = true;
                }
            }

        }

        /// <summary>
        /// Serves both Insert and Edit modes. Validator properties are plain fields with no lookup.
        /// Text-box properties look up their control lazily, passing a flag to FindControl that
        /// depends on Owner.Mode: true for UserName, Password and ConfirmPassword only in Insert
        /// mode, always true for Email, and true for Question and Answer only in Insert mode when
        /// the provider requires question and answer.
        /// </summary>
        public class EditContainer : Telerik.Web.UI.GenericContainer<ManageUsers>
        {
            private WC.RequiredFieldValidator _confirmPasswordRequired;
            private IEditableTextControl _confirmPasswordTextBox;
            private WC.RegularExpressionValidator _emailRegExpValidator;
            private WC.RequiredFieldValidator _emailRequired;
            private IEditableTextControl _emailTextBox;
            private WC.CompareValidator _passwordCompareValidator;
            private WC.RegularExpressionValidator _passwordRegExpValidator;
            private WC.RequiredFieldValidator _passwordRequired;
            private IEditableTextControl _passwordTextBox;
            private WC.RequiredFieldValidator _userNameRequired;
            private ITextControl _userNameTextBox;
            private WC.RequiredFieldValidator _answerRequired;
            private IEditableTextControl _answerTextBox;
            private WC.RequiredFieldValidator _questionRequired;
            private IEditableTextControl _questionTextBox;
            private WC.ListControl _rolesList;

            public EditContainer(ManageUsers owner)
                : base(owner)
            {
            }

            public WC.RequiredFieldValidator ConfirmPasswordRequired
            {
                get { return _confirmPasswordRequired; }
                set { _confirmPasswordRequired = value; }
            }

            /// <summary>
            /// The flag passed to FindControl is true only in Insert mode, which matches that
            /// passwords are read only by AttemptCreateUser.
            /// </summary>
            public IEditableTextControl ConfirmPasswordTextBox
            {
                get
                {
                    if (_confirmPasswordTextBox == null)
                        _confirmPasswordTextBox = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "ConfirmPassword", Owner.Mode == Modes.Insert);
                    return _confirmPasswordTextBox;
                }
                set { _confirmPasswordTextBox = value; }
            }

            public WC.RegularExpressionValidator EmailRegExpValidator
            {
                get { return _emailRegExpValidator; }
                set { _emailRegExpValidator = value; }
            }

            public WC.RequiredFieldValidator EmailRequired
            {
                get { return _emailRequired; }
                set { _emailRequired = value; }
            }

            /// <summary>
            /// Uses a true flag in both modes because CreateEditView fills it when editing and both
            /// AttemptCreateUser and AttemptUpdateUser read it.
            /// </summary>
            public IEditableTextControl EmailTextBox
            {
                get
                {
                    if (_emailTextBox == null)
                        _emailTextBox = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "Email", true);
                    return _emailTextBox;
                }
                set { _emailTextBox = value; }
            }

            public WC.CompareValidator PasswordCompareValidator
            {
                get { return _passwordCompareValidator; }
                set { _passwordCompareValidator = value; }
            }

            public WC.RegularExpressionValidator PasswordRegExpValidator
            {
                get { return _passwordRegExpValidator; }
                set { _passwordRegExpValidator = value; }
            }

            public WC.RequiredFieldValidator PasswordRequired
            {
                get { return _passwordRequired; }
                set { _passwordRequired = value; }
            }

            public IEditableTextControl PasswordTextBox
            {
                get
                {
                    if (_passwordTextBox == null)
                        _passwordTextBox = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "Password", Owner.Mode == Modes.Insert);
                    return _passwordTextBox;
                }
                set { _passwordTextBox = value; }
            }

            /// <summary>
            /// Typed as ITextControl rather than IEditableTextControl, so an edit template may show
            /// the name in a non-editable control such as a Label. CreateEditView writes it and
            /// AttemptCreateUser reads it.
            /// </summary>
            public ITextControl UserNameTextBox
            {
                get
                {
                    if (_userNameTextBox == null)
                        _userNameTextBox = (ITextControl)FindControl(typeof(ITextControl), "UserName", Owner.Mode == Modes.Insert);
                    return _userNameTextBox;
                }
                set { _userNameTextBox = value; }
            }

            public IEditableTextControl AnswerTextBox
            {
                get
                {
                    // The flag depends on both Insert mode and the provider's
                    // RequiresQuestionAndAnswer. AttemptCreateUser reads the answer only in that
                    // same provider case, and only when this lookup returned a control.
                    if (_answerTextBox == null)
                        _answerTextBox = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "Answer", Owner.Mode == Modes.Insert && Owner.Manager.MembershipProvider.RequiresQuestionAndAnswer);
                    return _answerTextBox;
                }
                set { _answerTextBox = value; }
            }

            public IEditableTextControl QuestionTextBox
            {
                get
                {
                    if (_questionTextBox == null)
                        _questionTextBox = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "Question", Owner.Mode == Modes.Insert && Owner.Manager.MembershipProvider.RequiresQuestionAndAnswer);
                    return _questionTextBox;
                }
                set { _questionTextBox = value; }
            }

            /// <summary>
            /// Optional. When present and roles are enabled, CreateEditView fills it with every
            /// role name and selects the user's current roles. UpdateRoleMembership reads the
            /// selection back after a save.
            /// </summary>
            public WC.ListControl RolesList
            {
                get
                {
                    if (_rolesList == null)
                        _rolesList = (WC.ListControl)FindControl(typeof(WC.ListControl), "RolesList", false);
                    return _rolesList;
                }
            }
        }

        /// <summary>
        /// Wraps the roles view. It gives rolesCnt_Command the role-name input and gives
        /// CreateRolesView and BindRoles the roles grid.
        /// </summary>
        public class RolesContainer : Telerik.Web.UI.GenericContainer<ManageUsers>
        {
            IEditableTextControl roleName;
            WC.GridView grid;

            public RolesContainer(ManageUsers owner)
                : base(owner)
            {
            }

            public IEditableTextControl RoleNameTextBox
            {
                get
                {
                    if (roleName == null)
                        roleName = (IEditableTextControl)FindControl(typeof(IEditableTextControl), "RoleName", true);
                    return roleName;
                }
                set { roleName = value; }
            }

            public WC.GridView Grid
            {
                get
                {
                    if (grid == null)
                        grid = FindRequiredControl<WC.GridView>();
                    return grid;
                }
            }
        }

        #endregion

        #region Default Templates

        /// <summary>
        /// Used when neither ListTemplate nor an existing file at ListTemplatePath is available. It
        /// adds a CreateNew button and a grid, but no search controls, row checkboxes or
        /// bulk-action buttons, so with this template those list features stay inactive.
        /// </summary>
        private class DefaultListTemplate : System.Web.UI.ITemplate
        {
            private ManageUsers parent;

            public DefaultListTemplate(ManageUsers parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {

                WC.Button createNew = new WC.Button();
                createNew.CommandName = "CreateNew";
                createNew.Text = Resources.Messages.ManageUsers_CreateNew;
                container.Controls.Add(createNew);

                // The grid is given explicit columns here, and the ID Grid1 gives it a fixed
                // identity within the container. Ten rows per page with sorting enabled keep large
                // user stores browsable.
                WC.GridView grid = new WC.GridView();
                //Begin Required Settings
                grid.ID = "Grid1";
                grid.AutoGenerateColumns = false;
                grid.AllowSorting = true;
                grid.AllowPaging = true;
                grid.PageSize = 10;
                grid.GridLines = WC.GridLines.None;
                //End Required Settings

                WC.BoundField bUsername = new WC.BoundField();
                // The Username data field matches DataKeyNames, which CreateListView sets to
                // Username, so selection and delete keys resolve to user names.
                bUsername.DataField = "Username";
                bUsername.ReadOnly = true;
                bUsername.HeaderText = Resources.Messages.UserName;
                grid.Columns.Add(bUsername);

                WC.BoundField bEmail = new WC.BoundField();
                bEmail.DataField = "Email";
                bEmail.ReadOnly = true;
                bEmail.HeaderText = Resources.Messages.Email;
                grid.Columns.Add(bEmail);

                WC.BoundField bCreationDate = new WC.BoundField();
                bCreationDate.DataField = "CreationDate";
                bCreationDate.ReadOnly = true;
                bCreationDate.HeaderText = Resources.Messages.L0007;
                grid.Columns.Add(bCreationDate);

                // Each row gets Delete and Edit links from GridActionColumnTemplate, styled by the
                // gridActions cell class.
                WC.TemplateField action = new WC.TemplateField();
                action.HeaderText = "Action";
                action.ItemStyle.CssClass = "gridActions";
                action.ItemTemplate = new GridActionColumnTemplate();
                grid.Columns.Add(action);

                container.Controls.Add(grid);
            }
        }

        /// <summary>
        /// Adds only Save and Cancel buttons, whose commands reach editCnt_Command. It adds no
        /// input fields, so the user name, password and email inputs come from a custom insert
        /// template.
        /// </summary>
        private class DefaultInsertTemplate : System.Web.UI.ITemplate
        {
            private ManageUsers parent;

            public DefaultInsertTemplate(ManageUsers parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                WC.Button createUser = new WC.Button();
                createUser.Text = Resources.Messages.Save;
                createUser.CommandName = "Save";
                container.Controls.Add(createUser);

                // A non-breaking space keeps the two buttons from rendering flush against each
                // other.
                container.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;"));

                WC.Button cancel = new WC.Button();
                cancel.Text = Resources.Messages.Cancel;
                cancel.CommandName = "Cancel";
                container.Controls.Add(cancel);
            }
        }

        /// <summary>
        /// Identical to the insert default. The buttons post Save or Cancel to editCnt_Command,
        /// which tells update from create by whether username is set.
        /// </summary>
        private class DefaultEditTemplate : System.Web.UI.ITemplate
        {
            private ManageUsers parent;

            public DefaultEditTemplate(ManageUsers parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                WC.Button createUser = new WC.Button();
                createUser.Text = Resources.Messages.Save;
                createUser.CommandName = "Save";
                container.Controls.Add(createUser);

                container.Controls.Add(new System.Web.UI.LiteralControl("&nbsp;"));

                WC.Button cancel = new WC.Button();
                cancel.Text = Resources.Messages.Cancel;
                cancel.CommandName = "Cancel";
                container.Controls.Add(cancel);
            }
        }

        /// <summary>
        /// Builds the roles grid. Its Name column matches the DataKeyNames value Name set in
        /// CreateRolesView, so a row selection yields the role name. It adds no RoleName input.
        /// </summary>
        private class DefaultRolesTemplate : System.Web.UI.ITemplate
        {
            private ManageUsers parent;

            public DefaultRolesTemplate(ManageUsers parent)
            {
                this.parent = parent;
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                WC.GridView grid = new WC.GridView();
                //Begin Required Settings
                grid.ID = "Grid1";
                grid.AutoGenerateColumns = false;
                grid.AllowSorting = true;
                grid.AllowPaging = true;
                grid.PageSize = 10;
                grid.GridLines = WC.GridLines.None;
                //End Required Settings

                WC.BoundField bRolename = new WC.BoundField();
                bRolename.DataField = "Name";
                bRolename.ReadOnly = true;
                bRolename.HeaderText = Resources.Messages.L0028;
                grid.Columns.Add(bRolename);

                WC.TemplateField action = new WC.TemplateField();
                action.HeaderText = "Action";
                action.ItemStyle.CssClass = "gridActions";
                action.ItemTemplate = new GridActionColumnTemplate();
                grid.Columns.Add(action);

                container.Controls.Add(grid);
            }
        }

        /// <summary>
        /// GridView handles the command names itself. Select makes the row the selected row and
        /// raises SelectedIndexChanged, which leads to usersGrid_SelectedIndexChanged (edit user)
        /// or rolesGrid_SelectedIndexChanged (filter by role). Delete asks the grid's data source
        /// to delete the row, which raises the Deleted event handled by dataSource_Deleted.
        /// </summary>
        private class GridActionColumnTemplate : System.Web.UI.ITemplate
        {

            public GridActionColumnTemplate()
            {
            }

            public void InstantiateIn(System.Web.UI.Control container)
            {
                WC.LinkButton delete = new WC.LinkButton();
                delete.Text = "Delete";
                delete.CommandName = "Delete";
                delete.CssClass = "Rollback";
                container.Controls.Add(delete);

                WC.LinkButton edit = new WC.LinkButton();
                edit.Text = "Edit";
                edit.CommandName = "Select";
                edit.CssClass = "Rollback";
                container.Controls.Add(edit);
            }

        }

        /// <summary>
        /// Renders each alphabet entry as a list item containing a link. The link's text is filled
        /// in during data binding rather than here because the letter is not known until a data
        /// item is bound.
        /// </summary>
        private class DefaulLetterItemTemplate : System.Web.UI.ITemplate
        {
            public DefaulLetterItemTemplate()
            {
            }

            void System.Web.UI.ITemplate.InstantiateIn(System.Web.UI.Control container)
            {
                HC.HtmlGenericControl listItem = new HC.HtmlGenericControl("li");
                container.Controls.Add(listItem);
                WC.LinkButton link = new WC.LinkButton();
                link.DataBinding +=new EventHandler(btn_DataBinding);
                listItem.Controls.Add(link);
            }

            /// <summary>
            /// Expects the link's naming container to be a RepeaterItem whose DataItem is a string,
            /// since both casts depend on it. For a data item "B", the link shows B and carries B
            /// as its command argument, which becomes SearchByLetter("B") and the filter "b%".
            /// </summary>
            private void btn_DataBinding(object sender, EventArgs e)
            { 
                WC.LinkButton link = (WC.LinkButton) sender;
                WC.RepeaterItem item = (WC.RepeaterItem)link.NamingContainer;
                string text = (string) item.DataItem;
                link.Text = text;
                link.CommandArgument = text;
   
            }

        }
        #endregion

        #region Events

        /// <summary>
        /// Each object is a distinct key into the control's Events list, so handlers for different
        /// events never mix even when they share a delegate type.
        /// </summary>
        static readonly object EventCreatedUser;
        static readonly object EventCreateUserError;
        static readonly object EventCreatingUser;
        static readonly object EventUpdatingUser;
        static readonly object EventUpdatedUser;
        static readonly object EventDeletingUser;
        static readonly object EventModeChanged;

        static ManageUsers()
        {
            EventCreatingUser = new object();
            EventCreatedUser = new object();
            EventCreateUserError = new object();
            EventUpdatingUser = new object();
            EventUpdatedUser = new object();
            EventDeletingUser = new object();
            EventModeChanged = new object();
        }

        /// <summary>
        /// Handlers can set Cancel on the args. AttemptCreateUser then returns false before reading
        /// any input or calling the provider.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event ActionCancelEventHandler CreatingUser
        {
            add { Events.AddHandler(EventCreatingUser, value); }
            remove { Events.RemoveHandler(EventCreatingUser, value); }
        }

        [System.ComponentModel.Category("Action")]
        public event System.EventHandler CreatedUser
        {
            add { Events.AddHandler(EventCreatedUser, value); }
            remove { Events.RemoveHandler(EventCreatedUser, value); }
        }

        [System.ComponentModel.Category("Action")]
        public event WC.CreateUserErrorEventHandler CreateUserError
        {
            add { Events.AddHandler(EventCreateUserError, value); }
            remove { Events.RemoveHandler(EventCreateUserError, value); }
        }

        [System.ComponentModel.Category("Action")]
        public event ActionCancelEventHandler UpdatingUser
        {
            add { Events.AddHandler(EventUpdatingUser, value); }
            remove { Events.RemoveHandler(EventUpdatingUser, value); }
        }

        [System.ComponentModel.Category("Action")]
        public event System.EventHandler UpdatedUser
        {
            add { Events.AddHandler(EventUpdatedUser, value); }
            remove { Events.RemoveHandler(EventUpdatedUser, value); }
        }

        /// <summary>
        /// Raised once per bulk delete in DeleteSelected_Command, not once per user, so cancelling
        /// stops the whole batch.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event ActionCancelEventHandler DeletingUser
        {
            add { Events.AddHandler(EventDeletingUser, value); }
            remove { Events.RemoveHandler(EventDeletingUser, value); }
        }

        /// <summary>
        /// Raised only from the Mode setter and only when the value actually changes. Restoring
        /// mode from control state does not raise it.
        /// </summary>
        [System.ComponentModel.Category("Action")]
        public event System.EventHandler ModeChanged
        {
            add { Events.AddHandler(EventModeChanged, value); }
            remove { Events.RemoveHandler(EventModeChanged, value); }
        }

        /// <summary>
        /// The delegate from Events is null when no handler is attached, and the check skips the
        /// call in that case. The other On* methods below follow the same pattern.
        /// </summary>
        protected virtual void OnCreatingUser(ActionCancelEventArgs e)
        {
            ActionCancelEventHandler eh = (ActionCancelEventHandler)Events[EventCreatingUser];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnCreatedUser(System.EventArgs e)
        {
            System.EventHandler eh = (System.EventHandler)Events[EventCreatedUser];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnCreateUserError(WC.CreateUserErrorEventArgs e)
        {
            WC.CreateUserErrorEventHandler eh = (WC.CreateUserErrorEventHandler)Events[EventCreateUserError];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnUpdatingUser(ActionCancelEventArgs e)
        {
            ActionCancelEventHandler eh = (ActionCancelEventHandler)Events[EventUpdatingUser];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnUpdatedUser(System.EventArgs e)
        {
            System.EventHandler eh = (System.EventHandler)Events[EventUpdatedUser];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnDeletingUser(ActionCancelEventArgs e)
        {
            ActionCancelEventHandler eh = (ActionCancelEventHandler)Events[EventDeletingUser];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnModeChanged(System.EventArgs e)
        {
            System.EventHandler eh = (System.EventHandler)Events[EventModeChanged];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        #endregion

        private bool gridBounded = false;
        /// <summary>
        /// When true, CreateListView sorts the freshly built grid by CreationDate, newest first.
        /// </summary>
        private bool newUserCreated = false;

        /// <summary>
        /// Set from inner markup, or filled lazily by the Create*View methods from a template path
        /// or a default. Once filled, they are reused on later rebuilds during the same request.
        /// </summary>
        private System.Web.UI.ITemplate listTemplate;
        private System.Web.UI.ITemplate insertTemplate;
        private System.Web.UI.ITemplate editTemplate;
        private System.Web.UI.ITemplate rolesTemplate;

        /// <summary>
        /// Only the container for the current mode is rebuilt by CreateChildControls. The other
        /// fields keep whatever they last referenced, so handlers check Mode before touching a
        /// container.
        /// </summary>
        private RolesContainer rolesCnt;
        private EditContainer editCnt;
        private ListContainer listCnt;
        private HC.HtmlGenericControl messageControl;

        /// <summary>
        /// These four fields are written out by SaveControlState and restored by LoadControlState
        /// in the order mode, providerName, username, roleName.
        /// </summary>
        private Modes mode;
        private string providerName;
        private string username;
        /// <summary>
        /// The role currently used as the list filter. When it is non-empty, the list shows that
        /// role's members, the unassign button becomes visible, and that role is dropped from the
        /// actions list.
        /// </summary>
        private string roleName;

        private UserManager manager;
        private UsersDataSource dataSource;
        /// <summary>
        /// HTML shown by OnPreRender in the message paragraph. Exception messages are HTML-encoded
        /// before being stored here. It is not persisted, so each request starts with no message.
        /// </summary>
        private string errorMessage;
        private IUsersCommandPanel commandPanel;

        /// <summary>
        /// Subscribes four handlers on the panel. DataSourceCreating is routed to the same handler
        /// the control's own data sources use, so the panel's data sources also receive this
        /// control's Manager. Each call adds another set of subscriptions.
        /// </summary>
        public void AttachCommandPanel(IUsersCommandPanel commandPanel)
        {
            this.commandPanel = commandPanel;
            this.commandPanel.SpecialCommand += this.commandPanel_SpecialCommand;
            this.commandPanel.DataSourceCreating += this.dataSource_ObjectCreating;
            this.commandPanel.Command += this.commandPanel_Command;
            this.commandPanel.ProviderChanged += this.commandPanel_ProviderChanged;
        }

        /// <summary>
        /// Clears the role filter and forces List mode (rebuilding the view if the mode changed)
        /// before setting the All filter, so dataSource belongs to the list view when it is
        /// rebound.
        /// </summary>
        public void DisplayAll()
        {
            roleName = null;
            EnsureGridView();
            dataSource.FilterType = UsersFilterType.All;
            listCnt.SetGridTitle("All Users");
            BindUsers();
        }

        /// <summary>
        /// A null or empty role falls back to DisplayAll. Otherwise the role is stored so it
        /// survives postbacks through control state, and the grid title shows the role name.
        /// </summary>
        public void FindUsersByRole(string roleName)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                DisplayAll();
                return;
            }
            this.roleName = roleName;
            EnsureGridView();
            dataSource.FilterType = UsersFilterType.ByRole;
            dataSource.FilterExpr = roleName;
            listCnt.SetGridTitle(roleName);
            BindUsers();
        }

        /// <summary>
        /// Dropping the cached manager makes the next Manager access build one for the new
        /// provider. Marking child controls as not created and clearing child view state makes the
        /// next EnsureChildControls rebuild the current view against that provider without
        /// reloading the old view's state.
        /// </summary>
        public void SetProvider(string providerName)
        {
            this.providerName = providerName;
            this.manager = null;
            Telerik.Web.UI.ControlHelper.ReleaseControlState(this);
            ChildControlsCreated = false;
            ClearChildViewState();
        }

        /// <summary>
        /// The order matters. Setting Mode first flags a rebuild when the mode was not List, and
        /// EnsureChildControls then builds the list view, so listCnt and dataSource are ready
        /// before callers use them.
        /// </summary>
        private void EnsureGridView()
        {
            Mode = Modes.List;
            EnsureChildControls();
        }

        #region Properties

        /// <summary>
        /// Assigning a user name also switches to Edit mode. CreateEditView then loads that user's
        /// email and roles into the form.
        /// </summary>
        public string UserName
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
                Mode = Modes.Edit;
            }
        }

        /// <summary>
        /// Built on first use. An empty provider name selects UserManager.Default, and any other
        /// name constructs a manager for that provider. The instance is cached until ProviderName
        /// or SetProvider clears it.
        /// </summary>
        public UserManager Manager
        {
            get
            {
                if (manager == null)
                {
                    if (string.IsNullOrEmpty(providerName))
                        manager = UserManager.Default;
                    else
                        manager = new UserManager(providerName);
                }
                return manager;
            }
        }

        /// <summary>
        /// Unlike SetProvider, this resets only the manager and leaves already-built child controls
        /// as they are.
        /// </summary>
        public string ProviderName
        {
            get
            {
                return this.providerName;
            }
            set
            {
                this.providerName = value;
                this.manager = null;
            }
        }

        /// <summary>
        /// Ensures the view exists first. Both Insert and Edit return editCnt, because the two
        /// modes share that container.
        /// </summary>
        public Control GetCurrentContainer()
        {
            EnsureChildControls();

            if (mode == Modes.List)
                return listCnt;
            else if (mode == Modes.Roles)
                return rolesCnt;
            else
                return editCnt;
        }

        /// <summary>
        /// Stored in view state. A null value reads back as an empty string. CreateEditView uses
        /// this path only when InsertTemplate is unset and a file exists at the mapped path. The
        /// three path properties below behave the same way for their own views.
        /// </summary>
        public string InsertTemplatePath
        {
            get
            {
                string path = (string)ViewState["InsertTemplatePath"];
                return string.IsNullOrEmpty(path) ? string.Empty : path;
            }
            set
            {
                ViewState["InsertTemplatePath"] = value;
            }
        }

        public string EditTemplatePath
        {
            get
            {
                string path = (string)ViewState["EditTemplatePath"];
                return string.IsNullOrEmpty(path) ? string.Empty : path;
            }
            set
            {
                ViewState["EditTemplatePath"] = value;
            }
        }

        public string ListTemplatePath
        {
            get
            {
                string path = (string)ViewState["ListTemplatePath"];
                return string.IsNullOrEmpty(path) ? string.Empty : path;
            }
            set
            {
                ViewState["ListTemplatePath"] = value;
            }
        }

        public string RolesTemplatePath
        {
            get
            {
                string path = (string)ViewState["RolesTemplatePath"];
                return string.IsNullOrEmpty(path) ? string.Empty : path;
            }
            set
            {
                ViewState["RolesTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Acts only on a real change. Entering List mode clears the selected user. Child controls
        /// are marked for rebuild so the next EnsureChildControls builds the new view, and
        /// ModeChanged fires last. For example, going from List to Edit through grid selection
        /// rebuilds the form with the chosen user prefilled.
        /// </summary>
        public Modes Mode
        {
            get
            {
                return mode;
            }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    if (mode == Modes.List)
                        username = null;
                    Telerik.Web.UI.ControlHelper.ReleaseControlState(this);
                    ChildControlsCreated = false;
                    OnModeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When set from markup, this takes precedence over EditTemplatePath. It is instantiated
        /// into editCnt only in Edit mode.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.Web.UI.TemplateContainer(typeof(ManageUsers))]
        public System.Web.UI.ITemplate EditTemplate
        {
            get
            {
                return editTemplate;
            }
            set
            {
                editTemplate = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.Web.UI.TemplateContainer(typeof(ManageUsers))]
        public System.Web.UI.ITemplate InsertTemplate
        {
            get
            {
                return insertTemplate;
            }
            set
            {
                insertTemplate = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.Web.UI.TemplateContainer(typeof(ManageUsers))]
        public System.Web.UI.ITemplate ListTemplate
        {
            get
            {
                return listTemplate;
            }
            set
            {
                listTemplate = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
        [System.Web.UI.TemplateContainer(typeof(ManageUsers))]
        public System.Web.UI.ITemplate RolesTemplate
        {
            get
            {
                return rolesTemplate;
            }
            set
            {
                rolesTemplate = value;
            }
        }

        #endregion

        protected override System.Web.UI.HtmlTextWriterTag TagKey
        {
            get
            {
                return System.Web.UI.HtmlTextWriterTag.Div;
            }
        }

        /// <summary>
        /// Registering for control state is what makes the framework call SaveControlState and
        /// LoadControlState, which keep mode and filters even when view state is disabled. Without
        /// a Page, no registration happens.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            if (Page != null)
                Page.RegisterRequiresControlState(this);
        }

        /// <summary>
        /// Reads the array by position, so the order must match SaveControlState. Fields are
        /// assigned directly, bypassing the Mode setter, so no ModeChanged event fires and no
        /// rebuild is flagged on restore.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            object[] state = (object[])savedState;
            mode = (Modes)state[0];
            providerName = (string)state[1];
            username = (string)state[2];
            roleName = (string)state[3];
        }

        protected override object SaveControlState()
        {
            return new object[] { mode, providerName, username, roleName };
        }

        /// <summary>
        /// The framework ensures child controls before this runs, so messageControl and the current
        /// view exist. An error message turns the paragraph visible with the Error class. In List
        /// mode with rows, checkbox client handlers are attached. With an empty grid, the actions
        /// panel is hidden and a role filter gets a "No users in" title. The embedded
        /// manageUsers.js resource is registered in every mode.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                messageControl.InnerHtml = errorMessage;
                messageControl.Attributes.Add("class", "Error");
                messageControl.Visible = true;
            }
            else
            {
                messageControl.Visible = false;
            }
            if (mode == Modes.List)
            {
                WC.GridView grid = listCnt.Grid;
                // HeaderRow is used only when rows exist, which is why the checkbox wiring sits
                // inside this branch.
                if (grid.Rows.Count > 0)
                {
                    WC.CheckBox checkAll = grid.HeaderRow.FindControl("checkAll") as WC.CheckBox;
                    if (checkAll != null)
                    {
                        checkAll.Attributes["onclick"] = "ChangeAllCheckBoxStates(this.checked);";
                        // Each call appends to a single client-side array named CheckBoxIDs. It
                        // ends up holding the header checkbox's client ID first, then each row
                        // checkbox's ID in row order.
                        Page.ClientScript.RegisterArrayDeclaration("CheckBoxIDs", @"'" + checkAll.ClientID + @"'");
                    }
                    foreach (WC.GridViewRow row in grid.Rows)
                    {
                        checkAll = row.FindControl("rowCheck") as WC.CheckBox;
                        if (checkAll != null)
                        {
                            checkAll.Attributes["onclick"] = "ChangeHeaderAsNeeded();";
                            Page.ClientScript.RegisterArrayDeclaration("CheckBoxIDs", @"'" + checkAll.ClientID + @"'");
                        }
                    }
                    listCnt.DisplayActionsPanel(true);
                }
                else
                {
                    listCnt.DisplayActionsPanel(false);
                    // Uses the filter expression, which for ByRole is the role name, so the title
                    // names the empty role.
                    if (dataSource.FilterType == UsersFilterType.ByRole)
                        listCnt.SetGridTitle(string.Format("No users in {0}", dataSource.FilterExpr));
                }
            }
            Page.ClientScript.RegisterClientScriptResource(GetType(), "Telerik.Security.Resources.manageUsers.js");
        }

        /// <summary>
        /// Rebuilds the whole control tree for the current mode. The message paragraph is added
        /// first so errors render above the view. A new UsersDataSource is created on every
        /// rebuild, but only CreateListView adds it to the tree. Its Selecting and Selected
        /// handlers do no work.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            messageControl = new HC.HtmlGenericControl("p");
            Controls.Add(messageControl);

            dataSource = new UsersDataSource();
            dataSource.ID = "UsersDataSource1";
            dataSource.Selecting += new System.ComponentModel.CancelEventHandler(this.dataSource_Selecting);
            dataSource.Selected += new UsersDataSourceStatusEventHandler(this.dataSource_Selected);

            switch (mode)
            {
                case Modes.List:
                    CreateListView();
                    break;

                case Modes.Insert:
                case Modes.Edit:
                    CreateEditView();
                    break;

                case Modes.Roles:
                    CreateRolesView();
                    break;

                default:
                    break;
            }
        }

        private void CreateListView()
        {
            // Template resolution order: the ListTemplate property, then the file at
            // ListTemplatePath if it exists on disk, then DefaultListTemplate. The chosen template
            // is cached in listTemplate for later rebuilds.
            listCnt = new ListContainer(this);
            // under Mono a loaded template is a user control that makes its controls when it joins the page
            Controls.Add(listCnt);
            ///
            /// Load list template
            ///
            if (listTemplate == null && this.Page != null)
            {
                string path = ListTemplatePath;
                if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(Page.MapPath(path)))
                    listTemplate = Page.LoadTemplate(path);
                else
                    listTemplate = new DefaultListTemplate(this);
            }
            listTemplate.InstantiateIn(listCnt);

            if (listCnt.CanSearch)
            {
                WC.ListControl searchField = listCnt.SerachField;
                // Default items are added only when the template defined none, so a template's own
                // search choices are kept. The values are the FilterMode names that
                // listCnt_Command matches.
                if (searchField.Items.Count == 0)
                {
                    WC.ListItem searchByUserName = new WC.ListItem(Resources.Messages.UserName, FilterMode.ByUserName.ToString());
                    searchByUserName.Selected = true;
                    searchField.Items.Add(searchByUserName);
                    WC.ListItem searchByEmail = new WC.ListItem(Resources.Messages.Email, FilterMode.ByEmail.ToString());
                    searchField.Items.Add(searchByEmail);
                }
                // The alphabet is hooked only when search is available. Its letters go to
                // SearchByLetter through alphabet_ItemCommand.
                if (listCnt.Alphabet != null)
                    listCnt.Alphabet.LetterCommand += this.alphabet_ItemCommand;
            }
            //bind buttons
            WC.IButtonControl btn = listCnt.UnassignSelectedBtn;
            if (btn != null)
            {
                btn.CommandName = "UnassignSelected";
                btn.Command += new WC.CommandEventHandler(this.UnassignSelected_Command);
                // The unassign button shows only when roles are enabled and a role filter is
                // active, and its text names that role. BindUsers repeats this check after filters
                // change.
                if (System.Web.Security.Roles.Enabled && !string.IsNullOrEmpty(roleName))
                {
                    btn.Text = string.Format("Unassign from '{0}'", roleName);
                    ((Control)btn).Visible = true;
                }
                else
                {
                    ((Control)btn).Visible = false;
                }
            }
            btn = listCnt.DeleteSelectedBtn;
            if (btn != null)
            {
                btn.Command += new WC.CommandEventHandler(this.DeleteSelected_Command);
                btn.CommandName = "DeleteSelected";
            }
            WC.ListControl actionsList = listCnt.ActionsList;
            if (actionsList != null)
            {
                // The list is refilled on every build with view state off, so it always reflects
                // the provider's current roles. Item 0 is a placeholder that
                // actionsList_SelectedIndexChanged selects again after each assignment.
                // AutoPostBack makes choosing a role post back immediately.
                if (System.Web.Security.Roles.Enabled)
                {
                    actionsList.Visible = true;
                    actionsList.EnableViewState = false;
                    actionsList.Items.Clear();
                    WC.ListItem defaultItem = new WC.ListItem("Assign to role...");
                    actionsList.Items.Add(defaultItem);
                    string[] roles = Manager.GetAllRoles();
                    foreach (string roleName in roles)
                    {
                        WC.ListItem item = CreateRoleListItem(roleName);
                        actionsList.Items.Add(item);
                    }
                    actionsList.AutoPostBack = true;
                }
                else
                {
                    actionsList.Visible = false;
                }
                // The handler is attached whether or not the list is visible.
                actionsList.SelectedIndexChanged += new EventHandler(actionsList_SelectedIndexChanged);
            }
            //bind grid
            listCnt.Command += new WC.CommandEventHandler(listCnt_Command);
            // roleName comes back from control state, so a role filter chosen on an earlier
            // request still applies after a postback rebuild.
            if (!string.IsNullOrEmpty(roleName))
            {
                dataSource.FilterType = UsersFilterType.ByRole;
                dataSource.FilterExpr = roleName;
            }
            else
                dataSource.FilterType = UsersFilterType.All;
            dataSource.ObjectCreating += new UsersDataSourceObjectEventHandler(this.dataSource_ObjectCreating);
            dataSource.Deleted += new WC.ObjectDataSourceStatusEventHandler(dataSource_Deleted);
            // The data source is placed inside the list container next to the grid so that the
            // grid's DataSourceID can find it.
            listCnt.Controls.Add(dataSource);

            WC.GridView usersGrid = listCnt.Grid;
            // Username as the data key is what makes SelectedValue and DataKeys return user names,
            // which usersGrid_SelectedIndexChanged and GetSelectedUsers depend on.
            usersGrid.DataKeyNames = new string[] { "Username" };
            usersGrid.DataSourceID = dataSource.ID;
            usersGrid.SelectedIndexChanged += new EventHandler(usersGrid_SelectedIndexChanged);
            usersGrid.DataBound += new EventHandler(usersGrid_DataBound);
            if (newUserCreated)
            {
                usersGrid.Sort("CreationDate", WC.SortDirection.Descending);
            }
        }

        private void CreateRolesView()
        {
            // Builds the roles view with the same template lookup order as the list view. It
            // creates its own RolesDataSource, which receives the Manager from
            // dataSource_ObjectCreating and reports deletions to dataSource_Deleted. Selecting a
            // role row switches to the user list filtered by that role.
            rolesCnt = new RolesContainer(this);
            // under Mono a loaded template is a user control that makes its controls when it joins the page
            Controls.Add(rolesCnt);

            if (rolesTemplate == null && this.Page != null)
            {
                string path = RolesTemplatePath;
                if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(Page.MapPath(path)))
                    rolesTemplate = Page.LoadTemplate(path);
                else
                    rolesTemplate = new DefaultRolesTemplate(this);
            }
            rolesTemplate.InstantiateIn(rolesCnt);
            rolesCnt.Command += new WC.CommandEventHandler(this.rolesCnt_Command);

            RolesDataSource roleDataSource = new RolesDataSource();
            roleDataSource.ID = "rolesDataSource";
            roleDataSource.ObjectCreating += new UsersDataSourceObjectEventHandler(dataSource_ObjectCreating);
            roleDataSource.Deleted += new WC.ObjectDataSourceStatusEventHandler(dataSource_Deleted);
            rolesCnt.Controls.Add(roleDataSource);

            WC.GridView rolesGrid = rolesCnt.Grid;
            // The grid is checked for null before wiring, so a template without a grid still
            // builds.
            if (rolesGrid != null)
            {
                rolesGrid.DataKeyNames = new string[] { "Name" };
                rolesGrid.DataSourceID = roleDataSource.ID;
                rolesGrid.SelectedIndexChanged += new EventHandler(rolesGrid_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Edit mode uses EditTemplate or EditTemplatePath, and Insert mode uses InsertTemplate or
        /// InsertTemplatePath, each falling back to its default. Unlike the other views, the
        /// container joins the tree after the template is instantiated. Roles are listed only when
        /// role management is enabled and the template has a RolesList.
        /// </summary>
        private void CreateEditView()
        {
            editCnt = new EditContainer(this);

            if (mode == Modes.Edit)
            {
                if (editTemplate == null && this.Page != null)
                {
                    string path = EditTemplatePath;
                    if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(Page.MapPath(path)))
                        editTemplate = Page.LoadTemplate(path);
                    else
                        editTemplate = new DefaultEditTemplate(this);
                }
                editTemplate.InstantiateIn(editCnt);
            }
            else
            {
                if (insertTemplate == null && this.Page != null)
                {
                    string path = InsertTemplatePath;
                    if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(Page.MapPath(path)))
                        insertTemplate = Page.LoadTemplate(path);
                    else
                        insertTemplate = new DefaultInsertTemplate(this);
                }
                insertTemplate.InstantiateIn(editCnt);
            }

            Controls.Add(editCnt);
            editCnt.Command += new WC.CommandEventHandler(this.editCnt_Command);

            // rolesList stays null when roles are disabled or absent, and the role preselection
            // below is skipped in that case.
            WC.ListControl rolesList = null;
            if (System.Web.Security.Roles.Enabled && editCnt.RolesList != null)
            {
                rolesList = editCnt.RolesList;
                rolesList.Items.Clear();
                string[] roles = Manager.GetAllRoles();
                foreach (string rn in roles)
                {
                    WC.ListItem rli = new WC.ListItem(rn);
                    rolesList.Items.Add(rli);
                }
            }
            // Prefills only when a user name is set (Edit mode) and the provider returns that
            // user. For an unknown name, the form stays empty.
            if (!string.IsNullOrEmpty(username))
            {
                MembershipUser usr = Manager.GetUser(username, false);
                if (usr != null)
                {
                    editCnt.UserNameTextBox.Text = username;
                    editCnt.EmailTextBox.Text = usr.Email;
                    if (rolesList != null)
                    {
                        // set roles list selected items
                        string[] roles = Manager.GetRolesForUser(username);
                        // Role items are matched to the user's roles by exact, case-sensitive
                        // text. For example, with roles Admin and Editors and a user only in
                        // Editors, only the Editors item ends up selected.
                        foreach (object item in rolesList.Items)
                        {
                            WC.ListItem roleItem = (WC.ListItem)item;
                            foreach (string r in roles)
                            {
                                if (roleItem.Text == r)
                                {
                                    roleItem.Selected = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A provider change from the panel goes through SetProvider, so the view is rebuilt
        /// against the new provider.
        /// </summary>
        private void commandPanel_ProviderChanged(object source, ProviderChangedEventArgs e)
        {
            SetProvider(e.ProviderName);
        }

        private void commandPanel_Command(object sender, WC.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "AllUsers":
                    DisplayAll();
                    break;
                case "ManageRoles":
                    Mode = Modes.Roles;
                    break;
            }
        }

        /// <summary>
        /// Select filters the list by the role in the argument, and SearchByLetter filters by
        /// initial. CreateRole creates the role, rebinds the roles grid, and adds the new role to
        /// whichever role list the current view shows so it can be used at once. The list view
        /// receives the indented item format and the edit view a plain item, matching how each list
        /// was filled.
        /// </summary>
        private void commandPanel_SpecialCommand(object sender, WC.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Select":
                    FindUsersByRole((string)e.CommandArgument);
                    break;
                case "SearchByLetter":
                    SearchByLetter((string)e.CommandArgument);
                    break;
                case "CreateRole":
                    string newRoleName = (string)e.CommandArgument;
                    if (AttemptCreateRole(newRoleName))
                    {
                        BindRoles();
                        if (Mode == Modes.List && listCnt.ActionsList != null)
                            listCnt.ActionsList.Items.Add(CreateRoleListItem(newRoleName));
                        else if ((Mode == Modes.Insert || Mode == Modes.Edit) && editCnt.RolesList != null)
                            editCnt.RolesList.Items.Add(newRoleName);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shared by the users and roles data sources. A failed delete stores the encoded exception
        /// message and marks the exception handled, so the page shows the error instead of
        /// throwing. A successful delete refreshes the attached panel.
        /// </summary>
        private void dataSource_Deleted(object sender, WC.ObjectDataSourceStatusEventArgs e)
        {
            if (e.Exception != null)
            {
                errorMessage = System.Web.HttpUtility.HtmlEncode(e.Exception.Message);
                e.ExceptionHandled = true;
            }
            else
            {
                if (commandPanel != null)
                    commandPanel.Refresh();
            }
        }

        /// <summary>
        /// With DataKeyNames set to Name, SelectedValue is the role name, so selecting a role row
        /// shows that role's members.
        /// </summary>
        private void rolesGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            WC.GridView grid = (WC.GridView)sender;
            FindUsersByRole((string)grid.SelectedValue);
        }

        private void dataSource_Selecting(object sender, System.ComponentModel.CancelEventArgs e)
        { }

        private void dataSource_Selected(object sender, UsersDataSourceStatusEventArgs e)
        {
        }

        /// <summary>
        /// Cancel returns to the list. CreateRole trims the entered name and, when creation
        /// succeeds, empties the input and rebinds the roles grid. On failure, the input keeps its
        /// text and errorMessage explains why.
        /// </summary>
        private void rolesCnt_Command(object sender, WC.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Cancel":
                    username = null;
                    Mode = Modes.List;
                    break;
                case "CreateRole":
                    IEditableTextControl roleName = rolesCnt.RoleNameTextBox;

                    if (AttemptCreateRole(roleName.Text.Trim()))
                    {
                        roleName.Text = string.Empty;
                        BindRoles();
                    }
                    break;
            }
        }

        private void usersGrid_DataBound(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Takes the user name from the last entry in e.Keys, which with a single data key is the
        /// only entry. It deletes through Manager, storing an encoded message on failure, and
        /// always sets Cancel so the grid's own delete through its data source does not run as
        /// well.
        /// </summary>
        private void usersGrid_RowDeleting(object sender, WC.GridViewDeleteEventArgs e)
        {
            string username = string.Empty;
            foreach (System.Collections.DictionaryEntry key in e.Keys)
                username = (string)key.Value;
            if (!string.IsNullOrEmpty(username))
            {
                try
                {
                    Manager.DeleteUser(username);
                }
                catch (Exception ex)
                {
                    errorMessage = System.Web.HttpUtility.HtmlEncode(ex.Message);
                }
            }
            e.Cancel = true;
        }

        private void alphabet_ItemCommand(object source, WC.CommandEventArgs e)
        {
            SearchByLetter((string)e.CommandArgument);
        }

        /// <summary>
        /// EnsureGridView runs first so that dataSource is the list view's. A letter equal to the
        /// resource string M0001 shows everyone. Any other letter becomes a lower-case prefix
        /// pattern, for example "K" becomes "k%". Clearing roleName before BindUsers hides the
        /// unassign button that a rebuild may have shown.
        /// </summary>
        private void SearchByLetter(string letter)
        {
            EnsureGridView();
            string title = string.Empty;
            roleName = null;
            if (letter.Equals(Resources.Messages.M0001))
            {
                dataSource.FilterType = UsersFilterType.All;
                title = "All users";
            }
            else
            {
                dataSource.FilterType = UsersFilterType.ByUserName;
                dataSource.FilterExpr = letter.ToLower() + "%";
                title = string.Format("Search for username with '{0}'", letter);
            }
            BindUsers();
            listCnt.SetGridTitle(title);
        }

        /// <summary>
        /// Every data source here, and those of an attached panel, operates on this control's
        /// Manager, so they all follow the selected provider.
        /// </summary>
        private void dataSource_ObjectCreating(object sender, UsersDataSourceEventArgs e)
        {
            e.ObjectInstance = Manager;
        }

        /// <summary>
        /// username is set before Mode because the Mode setter clears it only when entering List.
        /// CreateEditView then prefills the form for this user.
        /// </summary>
        private void usersGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            WC.GridView grid = (WC.GridView)sender;
            username = (string)grid.SelectedValue;
            Mode = Modes.Edit;
        }

        /// <summary>
        /// CreateNew clears the user so Save creates rather than updates. Search clears the role
        /// filter and reads the search field's selected value, ByUserName or ByEmail, with anything
        /// else meaning all users. The words are wrapped in wildcards and lower-cased, for example
        /// "Smith" becomes "%smith%". The length check runs before trimming, so input of only
        /// spaces passes and produces "%%".
        /// </summary>
        private void listCnt_Command(object sender, WC.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "CreateNew":
                    username = null;
                    Mode = Modes.Insert;
                    break;

                case "Search":
                    if (listCnt.CanSearch)
                    {
                        roleName = null;

                        ITextControl searchField = listCnt.SerachField;
                        ITextControl searchWords = listCnt.SearchWords;

                        if (searchField != null && searchWords != null && searchWords.Text.Length > 0)
                        {
                            string words = searchWords.Text.Trim();
                            string prompt = string.Empty;
                            switch (searchField.Text)
                            {
                                case "ByUserName":
                                    dataSource.FilterType = UsersFilterType.ByUserName;
                                    prompt = string.Format("Search for username like '{0}'", words);
                                    break;
                                case "ByEmail":
                                    dataSource.FilterType = UsersFilterType.ByEmail;
                                    prompt = string.Format("Search for email like '{0}'", words);
                                    break;
                                default:
                                    dataSource.FilterType = UsersFilterType.All;
                                    prompt = "All users";
                                    break;
                            }
                            dataSource.FilterExpr = "%" + words.ToLower() + "%";
                            BindUsers();
                            listCnt.SetGridTitle(prompt);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// DeletingUser fires once for the whole selection. The grid rebinds and the panel
        /// refreshes only when AttemptDeleteUsers reports success.
        /// </summary>
        private void DeleteSelected_Command(object sender, WC.CommandEventArgs e)
        {
            if (e.CommandName.Equals("DeleteSelected"))
            {
                ActionCancelEventArgs cancelArgs = new ActionCancelEventArgs();
                OnDeletingUser(cancelArgs);
                if (!cancelArgs.Cancel && AttemptDeleteUsers(GetSelectedUsers()))
                    BindUsers(true);
            }
        }

        /// <summary>
        /// Removes the checked users from the role currently used as the filter, which is the same
        /// role named on the button.
        /// </summary>
        private void UnassignSelected_Command(object sender, WC.CommandEventArgs e)
        {
            if (e.CommandName.Equals("UnassignSelected"))
            {
                if (AttemptUnassignUsers(GetSelectedUsers()))
                    BindUsers(true);
            }
        }

        /// <summary>
        /// SelectedValue is the bare role name, because CreateRoleListItem puts the indent only in
        /// the text. The selection is set back to the placeholder afterwards so the list is ready
        /// for the next assignment.
        /// </summary>
        private void actionsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            WC.ListControl list = (WC.ListControl)sender;
            if (AttemptAssignUsers(GetSelectedUsers(), list.SelectedValue))
                BindUsers(true);
            list.SelectedIndex = 0;
        }

        /// <summary>
        /// Save runs only when the page validators pass. No user name means create, and an existing
        /// one means update. Whatever the outcome, the user is cleared and the view returns to
        /// List. A failure message survives that rebuild because errorMessage is a field read at
        /// PreRender.
        /// </summary>
        private void editCnt_Command(object sender, WC.CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Cancel":
                    username = null;
                    Mode = Modes.List;
                    break;

                case "Save":
                    if (Page == null || Page.IsValid)
                    {
                        bool updated = false;
                        if (username == null)
                        {
                            updated = AttemptCreateUser();
                            dataSource.FilterType = UsersFilterType.All;
                            dataSource.SortExpr = "CreationDate DESC";
                        }
                        else
                        {
                            updated = AttemptUpdateUser();
                        }
                        if (updated)
                            if (commandPanel != null) commandPanel.Refresh();

                        username = null;
                        Mode = Modes.List;
                    }
                    break;
            }
        }

        #region helper functions

        /// <summary>
        /// Returns false without calling the provider when page validation failed. Provider
        /// exceptions become an encoded message in errorMessage, and the method returns false.
        /// </summary>
        private bool AttemptCreateRole(string roleName)
        {
            if (Page == null || Page.IsValid)
            {
                try
                {
                    Manager.CreateRole(roleName);
                    return true;
                }
                catch (Exception ex)
                {
                    errorMessage = System.Web.HttpUtility.HtmlEncode(ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// CreatingUser can cancel first. Only the user name is trimmed, while password and email
        /// are passed as entered. Question and answer are read only when the provider requires them
        /// and their inputs exist. On success, the provider's returned name is stored in username
        /// before UpdateRoleMembership, which needs it to add the user to the selected roles. Each
        /// failure status maps to a resource message.
        /// </summary>
        private bool AttemptCreateUser()
        {
            ActionCancelEventArgs e = new ActionCancelEventArgs();
            OnCreatingUser(e);
            if (e.Cancel)
            {
                return false;
            }

            string userName = editCnt.UserNameTextBox.Text.Trim();
            string password = editCnt.PasswordTextBox.Text;
            string email = editCnt.EmailTextBox.Text;

            string passwordQuestion = null;
            string passwordAnswer = null;
            if (Manager.MembershipProvider.RequiresQuestionAndAnswer)
            {
                ITextControl tempField = editCnt.QuestionTextBox;
                if (tempField != null)
                    passwordQuestion = tempField.Text;
                tempField = editCnt.AnswerTextBox;
                if (tempField != null)
                    passwordAnswer = tempField.Text;
            }

            MembershipCreateStatus status;

            MembershipUser user = Manager.CreateUser(userName, password, email, passwordQuestion, passwordAnswer, true, null, out status);
            if (status == MembershipCreateStatus.Success)
            {
                username = user.UserName;
                UpdateRoleMembership(true);

                OnCreatedUser(EventArgs.Empty);
                return true;
            }
            else
            {
                switch (status)
                {
                    case MembershipCreateStatus.InvalidPassword:

                        // The resource text is a format string. Placeholder 0 receives the
                        // provider's minimum password length and placeholder 1 its minimum
                        // non-alphanumeric count, formatted with the invariant culture. With
                        // values of 7 and 1, those numbers appear in the message.
                        string messageFormat = Resources.Messages.ManageUsers_DefaultInvalidPasswordErrorMessage;
                        if (!string.IsNullOrEmpty(messageFormat))
                        {
                            messageFormat = string.Format(System.Globalization.CultureInfo.InvariantCulture, messageFormat,
                                                      Manager.MembershipProvider.MinRequiredPasswordLength,
                                                      Manager.MembershipProvider.MinRequiredNonAlphanumericCharacters);
                        }
                        errorMessage = messageFormat;
                        break;

                    case MembershipCreateStatus.InvalidEmail:
                        errorMessage = Resources.Messages.ManageUsers_DefaultInvalidEmailErrorMessage;
                        break;

                    case MembershipCreateStatus.DuplicateUserName:
                        errorMessage = Resources.Messages.ManageUsers_DefaultDuplicateUserNameErrorMessage;
                        break;

                    case MembershipCreateStatus.DuplicateEmail:
                        errorMessage = Resources.Messages.ManageUsers_DefaultDuplicateEmailErrorMessage;
                        break;

                    case MembershipCreateStatus.InvalidQuestion:
                        errorMessage = Resources.Messages.ManageUsers_DefaultInvalidQuestionErrorMessage;
                        break;

                    case MembershipCreateStatus.InvalidAnswer:
                        errorMessage = Resources.Messages.ManageUsers_DefaultInvalidAnswerErrorMessage;
                        break;

                    // Any other failure status gets the generic unknown-error message.
                    default:
                        errorMessage = Resources.Messages.ManageUsers_DefaultUnknownErrorMessage;
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the email is changed on the stored user, and role membership is then synchronised
        /// from the form. A cancelled UpdatingUser event, a failed validation or an unknown user
        /// all return false. Exceptions from the update or the role sync become an encoded message.
        /// </summary>
        private bool AttemptUpdateUser()
        {
            if (Page == null || Page.IsValid)
            {
                ActionCancelEventArgs e = new ActionCancelEventArgs();
                OnUpdatingUser(e);
                if (e.Cancel)
                {
                    return false;
                }

                MembershipUser user = Manager.GetUser(username, false);
                if (user != null)
                {
                    user.Email = editCnt.EmailTextBox.Text;
                    try
                    {
                        Manager.UpdateUser(user);
                        UpdateRoleMembership(false);
                        OnUpdatedUser(EventArgs.Empty);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        errorMessage = System.Web.HttpUtility.HtmlEncode(ex.Message);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The single-user form of deletion: it raises DeletingUser for that one user, then deletes
        /// through Manager, returning false with an encoded message on failure.
        /// </summary>
        private bool AttemptDeleteUser(string username)
        {
            ActionCancelEventArgs e = new ActionCancelEventArgs();
            OnDeletingUser(e);
            if (e.Cancel)
            {
                return false;
            }

            try
            {
                Manager.DeleteUser(username);
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = System.Web.HttpUtility.HtmlEncode(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Every name is attempted even after a failure, and failures are joined with &lt;br /&gt;
        /// into one message. The result is the return value of the last DeleteUser call that did
        /// not throw, so for users a and b where a succeeds and b throws, the result is true. An
        /// empty selection returns false, so no rebind happens.
        /// </summary>
        private bool AttemptDeleteUsers(string[] usernames)
        {
            bool res = false;
            System.Text.StringBuilder errMsg = new System.Text.StringBuilder();
            foreach (string username in usernames)
            {
                try
                {
                    res = Manager.DeleteUser(username);
                }
                catch (Exception ex)
                {
                    if (errMsg.Length > 0) errMsg.Append("<br />");
                    errMsg.AppendFormat("Cannot delete '{0}': {1}.", System.Web.HttpUtility.HtmlEncode(username), System.Web.HttpUtility.HtmlEncode(ex.Message));
                }
            }
            if (errMsg.Length > 0)
                errorMessage = errMsg.ToString();
            return res;
        }

        /// <summary>
        /// The |= operator evaluates the right side every time, so every user is processed. The
        /// result is true if at least one user was actually removed from the current filter role.
        /// </summary>
        private bool AttemptUnassignUsers(string[] usernames)
        {
            bool res = false;
            foreach (string username in usernames)
            {
                res |= UnassignUserFromRole(username, roleName);
            }
            return res;
        }

        /// <summary>
        /// As with unassigning, every user is processed. The result is true only if at least one
        /// user was not already in the role and was added.
        /// </summary>
        private bool AttemptAssignUsers(string[] usernames, string roleName)
        {
            bool res = false;
            foreach (string username in usernames)
            {
                res |= AssignUserToRole(username, roleName);
            }
            return res;
        }

        /// <summary>
        /// Does nothing without a user name or a roles list. For a new user, each selected role is
        /// added. For an existing user, each item is synchronised: selected roles are assigned if
        /// missing and unselected roles removed if present. Removal errors are collected into
        /// errorMessage, while an exception from assigning is not caught here and reaches
        /// AttemptUpdateUser's catch.
        /// </summary>
        private void UpdateRoleMembership(bool isNewUser)
        {
            if (string.IsNullOrEmpty(username))
                return;

            WC.ListControl roles = editCnt.RolesList;
            if (roles != null)
            {
                if (isNewUser)
                {
                    // add new user to specified roles
                    foreach (object item in roles.Items)
                    {
                        WC.ListItem roleItem = (WC.ListItem)item;
                        if (roleItem.Selected)
                        {
                            Manager.AddUsersToRoles(new string[] { username }, new string[] { roleItem.Text });
                        }
                    }
                }
                else
                {
                    System.Text.StringBuilder errMsg = new System.Text.StringBuilder();
                    // assign/unassign roles
                    foreach (object item in roles.Items)
                    {
                        WC.ListItem roleItem = (WC.ListItem)item;
                        if (roleItem.Selected)
                        {
                            AssignUserToRole(username, roleItem.Text);
                        }
                        else
                        {
                            try
                            {
                                UnassignUserFromRole(username, roleItem.Text);
                            }
                            catch (Exception ex)
                            {
                                if (errMsg.Length > 0) errMsg.Append("<br />");
                                errMsg.AppendFormat("Cannot unassign '{0}' from '{1}': {2}.", System.Web.HttpUtility.HtmlEncode(username), System.Web.HttpUtility.HtmlEncode(roleItem.Text), System.Web.HttpUtility.HtmlEncode(ex.Message));
                            }
                        }
                    }
                    if (errMsg.Length > 0)
                        errorMessage = errMsg.ToString();
                }
            }
        }

        /// <summary>
        /// Checks membership first and returns true only when the user was actually added, which
        /// lets AttemptAssignUsers report whether anything changed.
        /// </summary>
        private bool AssignUserToRole(string username, string roleName)
        {
            if (!Manager.IsUserInRole(username, roleName))
            {
                Manager.AddUsersToRoles(new string[] { username }, new string[] { roleName });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors AssignUserToRole: it removes the user only when they are a member and returns
        /// true only in that case.
        /// </summary>
        private bool UnassignUserFromRole(string username, string roleName)
        {
            if (Manager.IsUserInRole(username, roleName))
            {
                Manager.RemoveUserFromRole(username, roleName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the data-key user names of rows whose rowCheck checkbox is ticked. Only rows on
        /// the grid's current page are seen. Templates without rowCheck yield an empty array.
        /// </summary>
        private string[] GetSelectedUsers()
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            WC.GridView grid = listCnt.Grid;
            foreach (WC.GridViewRow row in grid.Rows)
            {
                WC.CheckBox check = row.FindControl("rowCheck") as WC.CheckBox;
                if (check != null && check.Checked)
                {
                    list.Add((string)(grid.DataKeys[row.RowIndex].Value));
                }
            }
            return list.ToArray();
        }

        private void BindUsers()
        {
            BindUsers(false);
        }

        /// <summary>
        /// Before rebinding, the unassign button is brought in line with the current role filter,
        /// and that role is removed from the actions list, since its users already belong to it.
        /// With dataChanged true, the attached panel is refreshed as well.
        /// </summary>
        private void BindUsers(bool dataChanged)
        {
            if (listCnt != null)
            {
                WC.IButtonControl btn = listCnt.UnassignSelectedBtn;
                if (btn != null)
                {
                    if (System.Web.Security.Roles.Enabled && !string.IsNullOrEmpty(roleName))
                    {
                        btn.Text = string.Format("Unassign from '{0}'", roleName);
                        ((Control)btn).Visible = true;
                    }
                    else
                    {
                        ((Control)btn).Visible = false;
                    }
                }
                WC.ListControl actionsList = listCnt.ActionsList;
                if (actionsList != null)
                {
                    if (System.Web.Security.Roles.Enabled && !string.IsNullOrEmpty(roleName))
                    {
                        WC.ListItem selectedItem = actionsList.Items.FindByValue(roleName);
                        actionsList.Items.Remove(selectedItem);
                    }
                }
                listCnt.Grid.DataBind();
            }
            if (dataChanged && commandPanel != null)
                commandPanel.Refresh();
        }

        /// <summary>
        /// Rebinds the roles grid only when the roles view has been built, but always refreshes the
        /// panel so its role list picks up changes.
        /// </summary>
        private void BindRoles()
        {
            if (rolesCnt != null)
            {
                rolesCnt.Grid.DataBind();
            }
            if (commandPanel != null)
                commandPanel.Refresh();
        }

        /// <summary>
        /// Decoding the two entities gives two non-breaking spaces in front of the text, which
        /// indents roles under the placeholder. The value stays the bare role name so SelectedValue
        /// and FindByValue(roleName) match.
        /// </summary>
        private WC.ListItem CreateRoleListItem(string roleName)
        {
            return new WC.ListItem(System.Web.HttpContext.Current.Server.HtmlDecode("&nbsp;&nbsp;") + roleName, roleName);
        }

        #endregion
    }
}
