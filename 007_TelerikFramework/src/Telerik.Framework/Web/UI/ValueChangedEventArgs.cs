namespace Telerik.Web.UI
{
	using System;

	/// <summary>
	/// The data of the ValueChanged event of a web editor (<see cref="IWebUITypeEditor"/>): the new value.
	/// </summary>
	public class ValueChangedEventArgs : EventArgs
	{
		private object value;

		/// <summary>
		/// Creates the event data for the new value.
		/// </summary>
		public ValueChangedEventArgs(object value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the new value.
		/// </summary>
		public object Value
		{
			get { return this.value; }
		}
	}
}
