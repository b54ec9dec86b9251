/*
 * Server color picker that renders a hidden input, a color swatch span and a button image, and
 * registers a client script that opens a popup palette when the image is clicked. Picking a
 * palette cell writes the color into the swatch background and the hidden input. On postback the
 * hidden input's value backs SelectedColor, and its ServerChange raises ColorChanged. Color maps
 * between "#rrggbb" text and System.Drawing.Color. ResourceDirectory resolves "~/" against the
 * request's application path to locate the images, and OnPreRender wires the click handler with
 * the children's client IDs before emitting the script.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Telerik.Polls.WebControls
{
    internal class ColorPicker : CompositeControl
    {
        /// <summary>
        /// Last value set in code. The getter replaces it with the hidden input's value whenever
        /// that value is non-empty.
        /// </summary>
        String strSelectedColor = string.Empty;
        String oldColor = string.Empty;
        /// <summary>
        /// Empty means not yet computed; ApplicationPath fills it on first use.
        /// </summary>
        string applicationPath = "";
        /// <summary>
        /// A leading "~/" is replaced with the application path when read through
        /// ResourceDirectory.
        /// </summary>
        public string resourceDirectory = "~/Common";

        /// <summary>
        /// ColorPickerInvoke stores the swatch and hidden IDs in globals, which the click handlers
        /// then use. createColorTable reads the colorsArray and resourceDirectory globals emitted
        /// before this script and lays the colors out six per row: the i-- undoes the outer loop's
        /// increment after the inner loop has already advanced i by six, so 24 colors give four
        /// rows. The first cell shows x.gif instead of a color.
        /// </summary>
        string script = @"var oPopup = window.createPopup();

function GetColorPickerSelectedColor(color){
   var span = document.getElementById(currentColorBox);
   if (span){
		span.style.backgroundColor = color;		
   }
   var hidden = document.getElementById(hiddenField);
   if (hidden ){     
     hidden.value = color;
   }   
   oPopup.hide();
}


var currentColorBox = """";
var hiddenField = """";

function ColorPickerShowBoxBorder(td,color){
	td.style.border=""1px solid ""+color;
}

function ColorPickerInvoke(invoker, controlID, hiddenID)
{
	if (!document.getElementById('ColorTable') )createColorTable();
	currentColorBox = controlID;        
	hiddenField = hiddenID;
    var oPopBody = oPopup.document.body;        
    oPopBody.style.border = ""solid black 1px"";
    oPopBody.innerHTML = document.getElementById('ColorTable').innerHTML;//    
    oPopup.show(0, 20, 105, 72, invoker);       
}

function ColourPickerTextBoxHandler(objTextBox)
{
	var NewBackgroundColour = objTextBox.value;
    if(objTextBox.value.length == 7 && objTextBox.value.substr(0,1) == '#')
    {
        document.getElementById('currentColorBox').style.backgroundColor = NewBackgroundColour;
        var hidden = document.getElementById(hiddenField);
        if (hidden ){     
			hidden.value = NewBackgroundColour;
        }   
    }
}

function OnMouseOutHandler(){
	var txtBox = document.getElementById('colorPickerTxt');
	var hidden = document.getElementById(hiddenField);
    if (hidden ){     
		txtBox.value = hidden.value;
    }
	else
		txtBox.value = '#000000';
}

function OnSpanMouseOverHandler(span)
{
	var txtBox = document.getElementById('colorPickerTxt');
	var span = document.getElementById(span.id);
	txtBox.value = span.style.backgroundColor;
}

function createColorTable (){
	var div = document.createElement(""DIV"");
	div.id = ""ColorTable"";
	div.style.visibility = ""hidden"";
	document.body.appendChild(div);	
	var bgColor = ""#F9F8F7"";    
	var itemsPerRow = 6;
	var divArea = document.getElementById(div.id);	
		
	var curHTML =""<table id =\""CP_ColorsTable\"" style='cursor: default;' bgcolor='"" + bgColor + ""' border=0 cellspacing=1 cellpadding=1>"";
	var isFirst = true;
		for (i=1; i <= colorsArray.length; i++){
			i--;//! because of inner cycle
			curHTML += ""<tr>"";
		    for (j=0; j< itemsPerRow ; i++,j++){
				if (i< colorsArray.length){	    
					curHTML += ""<td style='padding: 1px 1px 1px 1px; border: 1px solid ""+ bgColor+""' ""+ 
					"" onmouseOver=\""parent.ColorPickerShowBoxBorder(this,'#666666')\"" ""+
					"" onMouseOut=\""parent.ColorPickerShowBoxBorder(this,'""+ bgColor+""')\"" ""+
					"" onClick=\""parent.GetColorPickerSelectedColor('""+ colorsArray[i]+""')\"" ""+
					"">"";
					if (isFirst){
						curHTML += ""<span style='background-image: url(""+ resourceDirectory +""/x.gif); background-repeat: no-repeat; background-position : center; border:1px solid #808080; height:12px; width:12px; font-size: 5pt'>&nbsp;&nbsp;&nbsp;&nbsp;</span>"";						
						isFirst = false;					
					} else {
						curHTML += ""<span style='background-color:""+ colorsArray[i]+""; border:1px solid #808080; height:12px; width:12px; font-size: 5pt'>&nbsp;&nbsp;&nbsp;&nbsp;</span>"";
					}
					curHTML +=""</td>"";	
				}
		    }
		    curHTML += ""</tr>"";
		}
		curHTML +=""</table>"";
		divArea.innerHTML = curHTML;
}";

        public event EventHandler ColorChanged;
        protected void OnColorChanged(EventArgs e)
        {
            // Raised only when a handler is attached.
            if (ColorChanged != null)
            {
                ColorChanged(this, e);
            }
        }
        protected string ColorArrayString
        {
            get
            {
                // Emitted as the contents of a JavaScript array literal. The leading empty entry
                // is the palette's first cell, which sets the color to an empty string.
                return "'', '#ffff00','#00ff00','#add8e6','#008000','#808080','#ffd700','#ffe4e1','#00ffff','#87ceeb','#0000ff','#a9a9a9','#ffa500','#ffc0cb','#a52a2a','#008080','#000080', '#c0c0c0','#ff0000','#c71585','#8b0000','#4b0082','#000000','#ffffff'";
            }
        }

        private String ApplicationPath
        {
            get
            {
                if (applicationPath == "")
                {
                    // Makes sure the child controls exist before the path is read.
                    this.EnsureChildControls();
                    // read application path from current request
                    if (this.Page.Request != null)
                    {
                        applicationPath = this.Page.Request.ApplicationPath;
                    }
                    // correct for app running at root
                    if (applicationPath != "/")
                    {
                        // Not running in root, append slash.
                        applicationPath += "/";
                    }
                }
                return applicationPath;
            }
        }

        public string ResourceDirectory
        {
            get
            {
                // With the default "~/Common" at the root, this yields "/Common".
                return resourceDirectory.Replace("~/", this.ApplicationPath);
            }
            set
            {
                resourceDirectory = value;
            }
        }

        public static String getColorName(Color webColor)
        {
            // Formats each channel in lowercase hex and pads it to two digits, so R=255, G=8, B=0
            // gives "#ff0800". Alpha is dropped.
            string Red = webColor.R.ToString("x");
            string Green = webColor.G.ToString("x");
            string Blue = webColor.B.ToString("x");
            if (Red.Length == 1)
                Red = "0" + Red;
            if (Green.Length == 1)
                Green = "0" + Green;
            if (Blue.Length == 1)
                Blue = "0" + Blue;
            return "#" + Red + Green + Blue;
        }

        public String SelectedColor
        {
            get
            {
                // A posted value takes precedence over the stored one. An empty hidden value keeps
                // the last value set in code.
                if (this.hiddenSelectedColor.Value != string.Empty)
                {
                    strSelectedColor = hiddenSelectedColor.Value;
                }
                return strSelectedColor;
            }

            set
            {
                // The setter may run before CreateChildControls, so it creates the hidden input
                // early. CreateChildControls then reuses that input, which keeps the value.
                if (hiddenSelectedColor == null)
                    hiddenSelectedColor = new HtmlInputHidden();
                strSelectedColor = value;
                hiddenSelectedColor.Value = strSelectedColor;
            }
        }

        /// <summary>
        /// Gets or sets the selected color; Color.Empty when none is selected.
        /// It is <see cref="SelectedColor"/> ("#rrggbb") as a <see cref="System.Drawing.Color"/>.
        /// </summary>
        public Color Color
        {
            get
            {
                // Ensures the hidden input exists before SelectedColor reads it.
                this.EnsureChildControls();
                string color = this.SelectedColor;
                if (string.IsNullOrEmpty(color))
                    return Color.Empty;
                // Parses the "#rrggbb" text produced by the palette or by getColorName.
                return ColorTranslator.FromHtml(color);
            }
            set
            {
                // Color.Empty is stored as an empty string, which the getter maps back to
                // Color.Empty.
                this.SelectedColor = value.IsEmpty ? string.Empty : getColorName(value);
            }
        }

        private static ColorConverter conv = new ColorConverter();

        HtmlInputHidden hiddenSelectedColor;
        HtmlGenericControl selectedColor;
        System.Web.UI.WebControls.Image img;

        /// <summary>
        /// Left empty, with RenderEndTag, so the control renders only its children, without the
        /// default wrapper element.
        /// </summary>
        public override void RenderBeginTag(System.Web.UI.HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(System.Web.UI.HtmlTextWriter writer)
        {
        }

        protected override void CreateChildControls()
        {
            // Reuses an input created by the SelectedColor setter rather than discarding its
            // value.
            if (hiddenSelectedColor == null)
                hiddenSelectedColor = new HtmlInputHidden();
            // Fixed IDs are enough because the composite control is a naming container, so each
            // picker's ClientIDs are prefixed with its own ID.
            hiddenSelectedColor.ID = "hiddenSelectedColor";
            hiddenSelectedColor.Name = "hiddenSelectedColor";
            // The event fires on postback when the posted value differs from the value in view
            // state.
            hiddenSelectedColor.ServerChange += new EventHandler(hiddenSelectedColor_ServerChange);

            selectedColor = new HtmlGenericControl("span");
            selectedColor.ID = "selectedColor";
            selectedColor.InnerHtml = "&nbsp;";

            img = new System.Web.UI.WebControls.Image();
            img.ImageUrl = ResourceDirectory + "/BackColor.gif";
            img.Attributes.Add("border", "0");
            img.Attributes.Add("onMouseOver", "this.src='" + ResourceDirectory + "/BackColorOver.gif'");
            img.Attributes.Add("onMouseOut", "this.src='" + ResourceDirectory + "/BackColor.gif'");
            img.Attributes.Add("align", "middle");

            // Children render in this order: hidden input, swatch, image.
            this.Controls.Add(hiddenSelectedColor);
            this.Controls.Add(selectedColor);
            this.Controls.Add(img);
        }

        void hiddenSelectedColor_ServerChange(object sender, EventArgs e)
        {
            OnColorChanged(EventArgs.Empty);
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            
            // ClientIDs are resolved here, once the control is in the page tree. The handler
            // passes them to ColorPickerInvoke so the popup updates this picker's own swatch and
            // hidden input.
            img.Attributes.Add("onClick", "ColorPickerInvoke(this,'" + selectedColor.ClientID + "','" + hiddenSelectedColor.ClientID + "');");                       

            // Register the Script that makes the button work
            ClientScriptManager cs = Page.ClientScript;
            // The type and name form the registration key, so pages with several pickers share a
            // single copy of the script.
            Type cstype = this.GetType();
            String csname = "ColorPickerScript";

            // Add the background color style tag
            selectedColor.Attributes["style"] = "display:block; float:left; border: 1px solid grey; height:13px; width:13px; background-color: " + SelectedColor;

            // Check that script block has already been registered
            if (!cs.IsClientScriptBlockRegistered(cstype, csname))
            {
                // resourceDirectory and colorsArray are declared ahead of the script body because
                // createColorTable reads them as globals.
                cs.RegisterStartupScript(cstype, csname, @"<script language=""JavaScript""> var resourceDirectory =""" + ResourceDirectory + @"""; var colorsArray = new Array(" + ColorArrayString +  @");" + script +  @"</script>");
                base.OnPreRender(e);
            }
        }
    }
}
