// Stand-in for Telerik RadControls (Telerik.WebControls): RadChart drawing bar series in plain HTML and
// CSS instead of an image: each item is a bar sized by its value against the series' largest, in its
// appearance's main colour, border and corners, with its label when the series shows labels. Margins pad
// the plot, BarWidthPercent sets the bar thickness, visible axes draw their lines and a visible legend
// lists the item labels. The other appearance settings are kept (copied between items), not drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
	/// <summary>
	/// Only Bar exists here, while the library's RadChart also draws line, pie, area and other
	/// series types.
	/// </summary>
	public enum ChartSeriesType
	{
		Bar = 0
	}

	public enum ChartSeriesOrientation
	{
		Vertical,
		Horizontal
	}

	/// <summary>
	/// Only a solid fill exists here; the library also fills by gradient, hatch or image, and the
	/// GradientFillStyle and HatchStyle settings belong to those fills.
	/// </summary>
	public enum FillStyle
	{
		SolidColor
	}

	public enum GradientFillStyle
	{
		Linear
	}

	public enum ChartImageMode
	{
		Normal
	}

	[ParseChildren(true), PersistChildren(false)]
	public class RadChart : WebControl
	{
		private readonly ChartSeriesCollection series = new ChartSeriesCollection();
		/// <summary>
		/// Titles are kept but never drawn here, and a ChartTitle holds nothing but its visibility,
		/// whereas the library's chart draws title text above the plot.
		/// </summary>
		private readonly List<ChartTitle> titles = new List<ChartTitle>();
		private readonly ChartAxis xAxis = new ChartAxis(), yAxis = new ChartAxis();
		private readonly ChartLegend legend = new ChartLegend();
		private readonly ChartMargins margins = new ChartMargins();

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ChartSeriesCollection Series { get { return series; } }

		public List<ChartTitle> Titles { get { return titles; } }
		public ChartAxis XAxis { get { return xAxis; } }
		public ChartAxis YAxis { get { return yAxis; } }
		public ChartLegend Legend { get { return legend; } }
		public ChartMargins Margins { get { return margins; } }
		public int BarWidthPercent { get { return ViewState.Get("BarWidthPercent", 60); } set { ViewState["BarWidthPercent"] = value; } }
		public ChartSeriesOrientation SeriesOrientation { get { return ViewState.Get("SeriesOrientation", ChartSeriesOrientation.Vertical); } set { ViewState["SeriesOrientation"] = value; } }

		/// <summary>400 pixels unless set.</summary>
		public override Unit Width { get { return base.Width.IsEmpty ? Unit.Pixel(400) : base.Width; } set { base.Width = value; } }

		/// <summary>300 pixels unless set.</summary>
		public override Unit Height { get { return base.Height.IsEmpty ? Unit.Pixel(300) : base.Height; } set { base.Height = value; } }

		protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			string css = CssClass;
			CssClass = ("RadChart " + css).Trim();
			if (base.Width.IsEmpty)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString(CultureInfo.InvariantCulture));
			if (base.Height.IsEmpty)
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString(CultureInfo.InvariantCulture));
			writer.AddStyleAttribute("box-sizing", "border-box");
			writer.AddStyleAttribute("padding", string.Format("{0} {1} {2} {3}", Size(margins.Top), Size(margins.Right), Size(margins.Bottom), Size(margins.Left)));
			writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "flex");
			writer.AddStyleAttribute("flex-direction", "column");
			base.AddAttributesToRender(writer);
			CssClass = css;
		}

		private static string Size(Unit unit)
		{
			return unit.IsEmpty ? "0" : unit.ToString(CultureInfo.InvariantCulture);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			bool horizontal = SeriesOrientation == ChartSeriesOrientation.Horizontal;
			foreach (ChartSeries item in series)
				RenderSeries(writer, item, horizontal);
			if (legend.Visible)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "chartLegend");
				writer.RenderBeginTag(HtmlTextWriterTag.Ul);
				foreach (ChartSeries item in series)
					foreach (ChartSeriesItem point in item.Items)
					{
						writer.RenderBeginTag(HtmlTextWriterTag.Li);
						writer.Write("<span style=\"display:inline-block;width:0.8em;height:0.8em;{0}\"></span> ", point.Appearance.Background());
						writer.WriteEncodedText(point.Label ?? point.Value.ToString(CultureInfo.CurrentCulture));
						writer.RenderEndTag();
					}
				writer.RenderEndTag();
			}
		}

		private static void RenderLabel(HtmlTextWriter writer, ChartSeriesItem point)
		{
			writer.Write("<span class=\"chartLabel\" style=\"white-space:nowrap;padding:0 0.3em\">");
			writer.WriteEncodedText(point.Label ?? point.Value.ToString(CultureInfo.CurrentCulture));
			writer.Write("</span>");
		}

		private void RenderSeries(HtmlTextWriter writer, ChartSeries item, bool horizontal)
		{
			// Bars scale against the largest value of their own series, starting from zero: values
			// 5 and 10 give lengths of 50% and 100%, and a series of zeros or negatives gives
			// every bar 0%. The library's chart measures bars against a value axis with labelled
			// steps, which is not drawn here.
			double max = 0;
			foreach (ChartSeriesItem point in item.Items)
				max = Math.Max(max, point.Value);
			string thickness = Math.Max(1, Math.Min(100, BarWidthPercent)) + "%";
			writer.Write("<div class=\"chartSeries\" style=\"flex:1 1 auto;display:flex;flex-direction:{0};{1}\">",
				horizontal ? "column" : "row", YAxis.Visible ? "border-left:1px solid;" : string.Empty);
			foreach (ChartSeriesItem point in item.Items)
			{
				string length = (max > 0 ? Math.Round(point.Value / max * 100, 2) : 0).ToString(CultureInfo.InvariantCulture) + "%";
				bool labelFirst = !horizontal || item.LabelAppearance.Alignment.ToString().EndsWith("Left");
				writer.Write("<div class=\"chartSlot\" style=\"flex:1 1 0;display:flex;{0}\">", horizontal ? "align-items:center" : "flex-direction:column;justify-content:flex-end;align-items:center");
				if (item.ShowLabels && labelFirst)
					RenderLabel(writer, point);
				writer.Write("<div class=\"chartBar\" title=\"{0}\" style=\"{1}:{2};{3}:{4};{5}\"></div>", point.Value.ToString(CultureInfo.InvariantCulture),
					horizontal ? "width" : "height", length, horizontal ? "height" : "width", thickness, point.Appearance.Style());
				if (item.ShowLabels && !labelFirst)
					RenderLabel(writer, point);
				writer.Write("</div>");
			}
			writer.Write("</div>");
			if (XAxis.Visible)
				writer.Write("<div class=\"chartAxis\" style=\"border-top:1px solid\"></div>");
		}
	}

	public class ChartSeries
	{
		private readonly List<ChartSeriesItem> items = new List<ChartSeriesItem>();
		private readonly ChartLabelAppearance labelAppearance = new ChartLabelAppearance();
		private bool showLabels = true;

		public ChartSeriesType Type { get; set; }
		public bool ShowLabels { get { return showLabels; } set { showLabels = value; } }
		public ChartLabelAppearance LabelAppearance { get { return labelAppearance; } }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<ChartSeriesItem> Items { get { return items; } }

		/// <summary>Gives the items these values, keeping the existing items (and their appearance).</summary>
		public void SetValues(double[] values)
		{
			if (items.Count > values.Length)
				items.RemoveRange(values.Length, items.Count - values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				if (i == items.Count)
					items.Add(new ChartSeriesItem());
				items[i].Value = values[i];
			}
		}

		public void SetItemLabel(int index, string label)
		{
			if (index >= 0 && index < items.Count)
				items[index].Label = label;
		}
	}

	public class ChartSeriesItem
	{
		private readonly ChartSeriesItemAppearance appearance = new ChartSeriesItemAppearance();

		internal double Value { get; set; }
		internal string Label { get; set; }
		public bool Exploded { get; set; }
		public float PointSize { get; set; }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ChartSeriesItemAppearance Appearance { get { return appearance; } }
	}

	public class ChartSeriesItemAppearance
	{
		public Color MainColor { get; set; }
		public Color SecondColor { get; set; }
		public Color BorderColor { get; set; }
		public float BorderWidth { get; set; }

		/// <summary>Radius of the bar's corners, in pixels.</summary>
		public int Corners { get; set; }
		public FillStyle FillStyle { get; set; }
		public bool GammaCorrection { get; set; }
		public GradientFillStyle GradientFillStyle { get; set; }
		public float GradientFocus { get; set; }
		public HatchStyle HatchStyle { get; set; }
		public ContentAlignment ImageAlign { get; set; }
		public ChartImageMode ImageMode { get; set; }
		public string ImageUrl { get; set; }

		private static string Css(Color color, string fallback)
		{
			return color.IsEmpty ? fallback : ColorTranslator.ToHtml(color);
		}

		internal string Background()
		{
			return "background:" + Css(MainColor, "#6a9fd8") + ";";
		}

		internal string Style()
		{
			string style = Background();
			if (BorderWidth > 0)
				style += string.Format(CultureInfo.InvariantCulture, "border:{0}px solid {1};", BorderWidth, Css(BorderColor, "#000"));
			if (Corners > 0)
				style += "border-radius:" + Corners + "px;";
			return style;
		}
	}

	public class ChartLabelAppearance
	{
		private ContentAlignment alignment = ContentAlignment.MiddleRight;

		/// <summary>Where a horizontal bar's label goes: before the bar for *Left, after it otherwise.</summary>
		public ContentAlignment Alignment { get { return alignment; } set { alignment = value; } }
	}

	/// <summary>The series of a chart; a series already in it is not added twice.</summary>
	public class ChartSeriesCollection : Collection<ChartSeries>
	{
		protected override void InsertItem(int index, ChartSeries item)
		{
			if (!Contains(item))
				base.InsertItem(index, item);
		}
	}

	public class ChartTitle
	{
		private bool visible = true;

		public bool Visible { get { return visible; } set { visible = value; } }
	}

	public class ChartAxis
	{
		private bool visible = true;

		/// <summary>Draws the axis line under (x) or beside (y) the bars.</summary>
		public bool Visible { get { return visible; } set { visible = value; } }
	}

	public class ChartLegend
	{
		private bool visible = true;

		public bool Visible { get { return visible; } set { visible = value; } }
	}

	public class ChartMargins
	{
		public Unit Left { get; set; }
		public Unit Right { get; set; }
		public Unit Top { get; set; }
		public Unit Bottom { get; set; }
	}
}
