using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Workflow.WebControls
{
	/// <summary>
	/// Buttons for the events the workflows of the items (DataSource: their workflow IDs) wait for;
	/// a click raises Command with the event's CommandName as the argument.
	/// </summary>
	public class WorkflowActionCommnads : CompositeControl
	{
		private static readonly object CommandKey = new object();
		private IEnumerable dataSource;

		public object DataSource
		{
			get { return dataSource; }
			set { dataSource = (IEnumerable)value; }
		}

		public event CommandEventHandler Command
		{
			add { Events.AddHandler(CommandKey, value); }
			remove { Events.RemoveHandler(CommandKey, value); }
		}

		/// <summary>
		/// The number of buttons.
		/// </summary>
		public int CommandsCount
		{
			get
			{
				EnsureChildControls();
				return Commands.Count;
			}
		}

		private List<string[]> Commands
		{
			get
			{
				List<string[]> commands = (List<string[]>)ViewState["Commands"];
				if (commands == null)
				{
					commands = new List<string[]>();
					ViewState["Commands"] = commands;
				}
				return commands;
			}
		}

		public override void DataBind()
		{
			Commands.Clear();
			if (dataSource != null)
			{
				foreach (object id in dataSource)
				{
					WorkflowInstance instance = WorkflowRuntime.Instance.GetWorkflow((Guid)id);
					if (instance != null && instance.Activity != null)
						AddWaitingEvents(instance.Activity);
				}
			}
			ChildControlsCreated = false;
			EnsureChildControls();
		}

		private void AddWaitingEvents(Activity activity)
		{
			EventActivity trigger = activity as EventActivity;
			if (trigger != null && trigger.IsWaiting && !Commands.Exists(delegate(string[] c) { return c[0] == trigger.CommandName; }))
				Commands.Add(new string[] { trigger.CommandName, trigger.Caption });
			foreach (Activity child in activity.Activities)
				AddWaitingEvents(child);
		}

		/// <summary>
		/// The buttons are made again from the commands of the view state: a container may have asked for
		/// CommandsCount before the view state came.
		/// </summary>
		protected override void LoadViewState(object savedState)
		{
			base.LoadViewState(savedState);
			ChildControlsCreated = false;
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			foreach (string[] command in Commands)
			{
				LinkButton button = new LinkButton();
				button.ID = "action_" + command[0];
				button.Text = command[1];
				button.CommandName = "WorkflowAction";
				button.CommandArgument = command[0];
				button.CausesValidation = false;
				Controls.Add(button);
			}
		}

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			CommandEventArgs e = args as CommandEventArgs;
			if (e == null || e.CommandName != "WorkflowAction")
				return false;
			CommandEventHandler handler = (CommandEventHandler)Events[CommandKey];
			if (handler != null)
				handler(this, e);
			return true;
		}
	}
}
