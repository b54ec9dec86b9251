// The common script of the Telerik.Web.UI controls, registered by the page editor and the control designer.
// The controls render what they do inline (HelpBox opens and closes its box itself): nothing is called here.
