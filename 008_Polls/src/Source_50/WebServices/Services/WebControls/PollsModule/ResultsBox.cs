/*
 * Renders the vote results of one poll as a composite web control. CreateChildControls loads the
 * poll through a lazily created PollManager and sorts questions and answers by SortOrder. For each
 * question it writes an h5 heading, then calls RenderWithLegend or RenderWithoutLegend depending
 * on UseLegend. Each render path checks whether the file behind TemplateURL exists. If it does,
 * the path instantiates that template and reuses the RadChart inside it; if not, it builds a
 * RadChart in code. Percentages come from each answer's share of the question's total votes, and
 * the same numbers feed both the chart labels and the ordered list of answer texts.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel.Design;
using Telerik.Polls;
using Telerik.WebControls;
using Telerik.Polls.Resources;
using ConfigHelper = Telerik.Polls.ConfigHelper;
using System.ComponentModel;
using Telerik.Framework.Packaging;
using System.Drawing.Design;
using System.Drawing;
using System.IO;

namespace Telerik.Polls.WebControls
{
	[ToolboxData("<{0}:ResultsBox runat=server></{0}:ResultsBox>")]
	[DefaultProperty("PollId")]
	public class ResultsBox : CompositeControl
	{
		/// <summary>
		/// We have show title flag, because we are using somewhere
		/// and you ResultsBox is header ResultsBox
		/// </summary>
		private bool showTitle = true;
		/// <summary>
		/// When false, each bar's MainColor is taken from its answer's ChartColor; when true, the
		/// chart's own item color is left in place.
		/// </summary>
		private bool showInOneColor = false;
		/// <summary>
		/// Copied onto series.ShowLabels in every render path.
		/// </summary>
		private bool showChartLabels = true;

		/// <summary>
		/// Chooses the render path in CreateChildControls: one chart for all answers, or one small
		/// chart per answer.
		/// </summary>
		private bool useLegend = false;
		/// <summary>
		/// Only the code-built chart in RenderWithLegend reads this: the height becomes answer
		/// count times BarsHeight pixels, e.g. 4 answers at 26px give 104px; otherwise a fixed
		/// 150px is used.
		/// </summary>
		private bool useAutomaticHeight = true;

		private Unit chartWidth = Unit.Pixel(150);
		private Unit chartHeight = Unit.Pixel(150);
		private Unit chartLeftMargin = Unit.Pixel(5);
		private Unit chartRightMargin = Unit.Pixel(5);
		private Unit chartTopMargin = Unit.Pixel(5);
		private Unit chartBottomMargin = Unit.Pixel(6);
		private Unit barsHeight = Unit.Pixel(26);

		private string totalOfVotesText = "Total of votes : {0} ";
		private FillStyle fillStyle = FillStyle.SolidColor;
		private Color itemsColor = Color.LightGreen;

		private Color chartBorderColor = Color.Brown;
		private Color chartBackgroundColor = Color.Gray;
		private Color chartLabelsColor = Color.Black;
		private Color chartSeriesBorderColor = Color.AliceBlue;

		private ContentAlignment chartLabelsAlignment = ContentAlignment.MiddleLeft;

		/// <summary>
		/// If MapPathSecure of this path points to an existing file, both render paths load it as a
		/// template instead of building the chart in code.
		/// </summary>
		private string templateUrl = @"~/Common/Templates/Polls/ResultsTemplateNoLegend.ascx";

		/// <summary>
		/// {0} receives the HTML-encoded answer text and {1} the percentage, so the default "{0}"
		/// shows the text alone; an empty value falls back to Messages.LabelFormat.
		/// </summary>
		private string labelFormat = "{0}";
		/// <summary>
		/// {0} receives the 1-based answer position and {1} the percentage, e.g. "2. 37.5%".
		/// </summary>
		private string chartLabelFormat = "{0}. {1}%";
		private PollManager manager;

		[
		Bindable(true),
		WebSysDescription("D0001"),
		Category("Appearance")
		]
		public Guid PollId
		{
			// Kept in ViewState so it survives postbacks; Guid.Empty is returned when it has never
			// been set.
			get { object id = this.ViewState["PollId"]; return (id != null ? (Guid)id : Guid.Empty); }
			set { this.ViewState["PollId"] = value; }
		}

		[
		WebSysDescription("D0000"),
		Category("Data"),
		DefaultValue(""),
		Themeable(false)
		]
		public string ProviderName
		{
			// Returns String.Empty rather than null when nothing is stored in ViewState.
			get { string val = (string)this.ViewState["ProviderName"]; return (val != null) ? val : String.Empty; }
			set { this.ViewState["ProviderName"] = value; }
		}

		[
		DefaultValue("Total of votes : {0}"),
		Bindable(true),
		Category("Text")
		]
		public string TotalOfVotesText
		{
			get { return totalOfVotesText; }
			set { totalOfVotesText = value; }
		}

		[
		Bindable(true),
		Category("General"),
		DefaultValue(true),
		PersistenceMode(PersistenceMode.Attribute),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public bool ShowTitle
		{
			get { return showTitle; }
			set { showTitle = value; }
		}

		[Category("Appearance"), DefaultValue(false)]
		public bool ShowInOneColor
		{
			get { return showInOneColor; }
			set { showInOneColor = value; }
		}

		public bool ShowChartLabels
		{
			get { return showChartLabels; }
			set { showChartLabels = value; }
		}

		public bool UseLegend
		{
			get { return useLegend; }
			set { useLegend = value; }
		}

		/// <summary>
		/// The outer element of the control renders as a div instead of the span that WebControl
		/// uses by default.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		public bool UseAutomaticHeight
		{
			get { return useAutomaticHeight; }
			set { useAutomaticHeight = value; }
		}

		public Unit BarsHeight
		{
			get { return barsHeight; }
			set { barsHeight = value; }
		}

		public ContentAlignment ChartLabelsAlignment
		{
			get { return chartLabelsAlignment; }
			set { chartLabelsAlignment = value; }
		}

		public string LabelFormat
		{
			get
			{
				if (String.IsNullOrEmpty(labelFormat))
					return Messages.LabelFormat;
				return labelFormat;
			}
			set { labelFormat = value; }
		}
		public string ChartLabelFormat
		{
			get
			{
				if (String.IsNullOrEmpty(chartLabelFormat))
					return Messages.ChartLabelFormat;
				return chartLabelFormat;
			}
			set { chartLabelFormat = value; }
		}

		public string TemplateURL
		{
			get { return templateUrl; }
			set { templateUrl = value; }
		}




		/// <summary>
		/// Created on first use and then reused for the lifetime of this control instance.
		/// </summary>
		private PollManager Manager
		{
			get
			{
				if (null == manager)
				{
					manager = new PollManager();
				}

				return manager;
			}
		}

		/// <summary>
		/// Draws all answers of a question as bars in one horizontal chart, followed by an ol
		/// listing each answer with its percentage.
		/// </summary>
		protected void RenderWithLegend(Question question)
		{
			if (File.Exists(MapPathSecure(TemplateURL)))
			{
				PlaceHolder temp = new PlaceHolder();
				// Page is null outside a hosting page, so a temporary Page is created only to call
				// LoadTemplate.
				if (null != this.Page)
				{
					ITemplate templ = this.Page.LoadTemplate(TemplateURL);
					templ.InstantiateIn(temp);
				}
				else
				{
					Page aPage = new Page();
					ITemplate templ = aPage.LoadTemplate(TemplateURL);
					templ.InstantiateIn(temp);
				}
				this.Controls.Add(temp);
				// The template must contain a RadChart with at least one series, because
				// chart.Series[0] is read below.
				RadChart chart = Telerik.Web.UI.ControlHelper.GetChildControl<RadChart>(temp);
				if(DesignMode)
					chart.Visible = false;
				HtmlGenericControl ol = new HtmlGenericControl("ol");
				this.Controls.Add(ol);

				ChartSeries series = chart.Series[0];

				int nAnswersCount = question.Answers.Count;
				int total = 0;

				// Values are stored in reverse answer order, so answers A,B,C become items C,B,A;
				// SetLabels and the color assignment use the same reversal, n-1-i, to keep each
				// label and color on its own bar.
				double[] values = new double[question.Answers.Count];
				for (int i = 0; i < nAnswersCount; i++)
				{
					values[i] = question.Answers[nAnswersCount - i - 1].VoteCount;
					total += question.Answers[i].VoteCount;
				}
				series.SetValues(values);

				// SetValues creates the items, and each one then copies its styling from item 0,
				// so the look of the template's first item applies to every bar.
				foreach (ChartSeriesItem item in series.Items)
					CopySeriesItem(item, series.Items[0]);

				if (!chart.Series.Contains(series))
					chart.Series.Add(series);
				for (int i = 0; i < nAnswersCount; i++)
				{
					HtmlGenericControl li = new HtmlGenericControl("li");
					// Integer votes are divided as doubles: 3 of 12 votes give 25. When the total
					// is 0, 0/0 yields NaN, and SetLabels shows 0 in that case.
					double itemPercent = question.Answers[i].VoteCount / System.Convert.ToDouble(total) * 100;
					Literal literal = new Literal();

					SetLabels(series, literal, question, itemPercent, nAnswersCount, i);
					
					li.Controls.Add(literal);
						
					if (!ShowInOneColor)
						series.Items[i].Appearance.MainColor = Color.FromArgb(question.Answers[nAnswersCount - i - 1].ChartColor);
					
					ol.Controls.Add(li);

				}
			}
			else
			{
				// With no template, the chart is built in code with its axes, titles and legend
				// hidden and a fixed 200px width.
				RadChart chart = new RadChart();
				chart.EnableViewState = false;
				chart.Width = Unit.Pixel(200);

				chart.XAxis.Visible = false;
				chart.YAxis.Visible = false;

				foreach (ChartTitle title in chart.Titles)
					title.Visible = false;

				chart.Legend.Visible = false;
				chart.BarWidthPercent = 75;

				// sometimes the chart cuts a little the labels on the left and on the right side, so we add some margins.
				chart.Margins.Left = Unit.Pixel(5);
				chart.Margins.Right = Unit.Pixel(5);
				chart.Margins.Top = Unit.Pixel(5);
				chart.Margins.Bottom = Unit.Pixel(5);

				ChartSeries series = new ChartSeries();
				series.Type = ChartSeriesType.Bar;
				HtmlGenericControl ol = new HtmlGenericControl("ol");
				int nAnswersCount = question.Answers.Count;
				int total = 0;

				double[] values = new double[question.Answers.Count];
				for (int i = 0; i < nAnswersCount; i++)
				{
					values[i] = question.Answers[nAnswersCount - i - 1].VoteCount;
					total += question.Answers[i].VoteCount;
				}
				series.SetValues(values);


				for (int i = 0; i < nAnswersCount; i++)
				{
					HtmlGenericControl li = new HtmlGenericControl("li");
					double itemPercent = question.Answers[i].VoteCount / System.Convert.ToDouble(total) * 100;
					Literal literal = new Literal();

					SetLabels(series, literal, question, itemPercent, nAnswersCount, i);
					
					li.Controls.Add(literal);
						
					if (!ShowInOneColor)
						series.Items[i].Appearance.MainColor = Color.FromArgb(question.Answers[nAnswersCount - i - 1].ChartColor);

					ol.Controls.Add(li);
					// Set on each pass with the same value; only the final state matters.
					series.ShowLabels = ShowChartLabels;
				}

				chart.Series.Add(series);

				chart.SeriesOrientation = ChartSeriesOrientation.Horizontal;
				series.LabelAppearance.Alignment = this.ChartLabelsAlignment;

				// BarsHeight.Value is cast to int, so a fractional unit is truncated before it is
				// multiplied.
				if (UseAutomaticHeight)
					chart.Height = Unit.Pixel(nAnswersCount * (int)BarsHeight.Value);
				else
					chart.Height = Unit.Pixel(150);
				
				// In design mode only the list is added and the chart is skipped.
				if (!DesignMode)
					Controls.Add(chart);

				Controls.Add(ol);
			}
		}

		/// <summary>
		/// Copies border, fill, gradient, image and size settings from one item to another but
		/// leaves MainColor alone, so per-answer colors set later are not overwritten.
		/// </summary>
		private void CopySeriesItem(ChartSeriesItem item, ChartSeriesItem chartSeriesItem)
		{
			item.Appearance.BorderColor = chartSeriesItem.Appearance.BorderColor;
			item.Appearance.BorderWidth = chartSeriesItem.Appearance.BorderWidth;
			item.Appearance.Corners = chartSeriesItem.Appearance.Corners;
			item.Appearance.FillStyle = chartSeriesItem.Appearance.FillStyle;
			item.Appearance.GammaCorrection = chartSeriesItem.Appearance.GammaCorrection;
			item.Appearance.GradientFillStyle = chartSeriesItem.Appearance.GradientFillStyle;
			item.Appearance.GradientFocus = chartSeriesItem.Appearance.GradientFocus;
			item.Appearance.HatchStyle = chartSeriesItem.Appearance.HatchStyle;
			item.Appearance.ImageAlign = chartSeriesItem.Appearance.ImageAlign;
			item.Appearance.ImageMode = chartSeriesItem.Appearance.ImageMode;
			item.Appearance.ImageUrl = chartSeriesItem.Appearance.ImageUrl;
			item.Appearance.SecondColor = chartSeriesItem.Appearance.SecondColor;
			item.Exploded = chartSeriesItem.Exploded;
			item.PointSize = chartSeriesItem.PointSize;
		}

		/// <summary>
		/// Draws each answer as its own list item, holding the label text followed by a one-bar
		/// chart whose bar length is set through the chart's right margin.
		/// </summary>
		protected void RenderWithoutLegend(Question question)
		{
			if(File.Exists(MapPathSecure(TemplateURL)))
			{
				// sum holds the number of answers, not a vote count; total is the vote sum used
				// for every percentage.
				int sum = question.Answers.Count, total = 0;
				for(int i=0; i< sum; i++)
					total += question.Answers[i].VoteCount;
					
				HtmlGenericControl ol = new HtmlGenericControl("ol"); 				
				for (int i = 0; i < sum; i++)
				{
					// The template is loaded once per answer, so each answer gets its own chart
					// instance.
					PlaceHolder temp = new PlaceHolder();
					if(null != this.Page)
					{
						ITemplate templ = this.Page.LoadTemplate(TemplateURL);					
						templ.InstantiateIn(temp);
					}
					else
					{
						Page aPage = new Page();
						ITemplate templ = aPage.LoadTemplate(TemplateURL);
						templ.InstantiateIn(temp);
					}
				
					this.Controls.Add(temp);
					RadChart chart = Telerik.Web.UI.ControlHelper.GetChildControl<RadChart>(temp);
					if(DesignMode)
						chart.Visible = false;
				
					chart.EnableViewState = false;
					HtmlGenericControl li = new HtmlGenericControl("li");
				
					double itemPercent = question.Answers[i].VoteCount/System.Convert.ToDouble(total)*100;
					// The right margin takes up the part of the width the answer did not win. The
					// percent is truncated to an int first: with width 150 and 40.6%, 40*150/100 =
					// 60, so the margin is 90.
					int remainingWidth = (int)chart.Width.Value - (int)itemPercent * (int)chart.Width.Value/100;

					ChartSeries series = chart.Series[0];
					series.Type = ChartSeriesType.Bar;
					// Each chart holds a single value, so item 0 is the only item that gets
					// labeled and colored.
					series.SetValues(new double[] { question.Answers[i].VoteCount });

					foreach(ChartSeriesItem item in series.Items)
						CopySeriesItem(item, series.Items[0]);
					
					if (!chart.Series.Contains(series))
						chart.Series.Add(series);

					Literal literal = new Literal();

					// NaN means the question has no votes at all; the chart label shows "0" and
					// the list text receives only the answer text.
					if(Double.IsNaN(itemPercent))
					{
						series.SetItemLabel(0, String.Format(ChartLabelFormat, i+1,"0"));
						literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text));
					}
					else
					{
						series.SetItemLabel(0, String.Format(ChartLabelFormat, i+1,itemPercent.ToString("#0.##")));
						literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text),itemPercent.ToString("#0.##"));
					}
						
					li.Controls.Add(literal);
						
					if (!ShowInOneColor)
						series.Items[0].Appearance.MainColor = Color.FromArgb(question.Answers[i].ChartColor);
					
					ol.Controls.Add(li);

					series.ShowLabels = ShowChartLabels;
				
					// The chart is appended after the literal, so the bar appears under the answer
					// text inside the same li.
					if(!DesignMode)
						li.Controls.Add(chart);	

					chart.Margins.Top = Unit.Pixel(0);
					chart.Margins.Left = Unit.Pixel(0);
					chart.Margins.Right = Unit.Pixel(remainingWidth);
					chart.Margins.Bottom = Unit.Pixel(1);
				
					series.LabelAppearance.Alignment = ContentAlignment.MiddleLeft;
				}
				this.Controls.Add(ol);
			}
			else
			{
				int sum = question.Answers.Count, total = 0;
				for(int i=0; i< sum; i++)
					total += question.Answers[i].VoteCount;
					
				HtmlGenericControl ol = new HtmlGenericControl("ol"); 				
				for (int i = 0; i < sum; i++)
				{
					// The code-built chart is created per answer, with axes, titles and legend
					// hidden like the legend path.
					RadChart chart = new RadChart();
					chart.EnableViewState = false;

					chart.XAxis.Visible = false;
					chart.YAxis.Visible = false;

					foreach (ChartTitle title in chart.Titles)
						title.Visible = false;

					chart.Legend.Visible = false;

					HtmlGenericControl li = new HtmlGenericControl("li");
				
					double itemPercent = question.Answers[i].VoteCount/System.Convert.ToDouble(total)*100;
					int remainingWidth = (int)chart.Width.Value - (int)itemPercent * (int)chart.Width.Value/100;

					ChartSeries series = new ChartSeries();
					series.Type = ChartSeriesType.Bar;
					series.SetValues(new double[] { question.Answers[i].VoteCount });
					chart.Series.Add(series);

					Literal literal = new Literal();

					if(Double.IsNaN(itemPercent))
					{
						series.SetItemLabel(0, String.Format(ChartLabelFormat, i+1,"0"));
						literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text));
					}
					else
					{
						series.SetItemLabel(0, String.Format(ChartLabelFormat, i+1,itemPercent.ToString("#0.##")));
						literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text),itemPercent.ToString("#0.##"));
					}
						
					li.Controls.Add(literal);
						
					if (!ShowInOneColor)
						series.Items[0].Appearance.MainColor = Color.FromArgb(question.Answers[i].ChartColor);
					
					ol.Controls.Add(li);

					series.ShowLabels = ShowChartLabels;
				
					if(!DesignMode)
						li.Controls.Add(chart);	

					chart.Margins.Top = Unit.Pixel(0);
					chart.Margins.Left = Unit.Pixel(0);
					chart.Margins.Right = Unit.Pixel(remainingWidth);
					chart.Margins.Bottom = Unit.Pixel(1);
				
					// Each one-bar chart is exactly BarsHeight tall, and BarWidthPercent 100 lets
					// the bar fill that height.
					chart.Height = BarsHeight;

					chart.BarWidthPercent = 100;

					chart.SeriesOrientation = ChartSeriesOrientation.Horizontal;
					series.LabelAppearance.Alignment = ContentAlignment.MiddleLeft;
				}
				this.Controls.Add(ol);
			}
		}

		/// <summary>
		/// Writes the chart label at the reversed index answersCount-i-1 that matches the reversed
		/// values array, and writes the list text for answer i; a NaN percent is shown as 0.
		/// </summary>
		private void SetLabels(ChartSeries s, Literal literal, Question question, double itemPercent, int answersCount, int i)
		{
			if (Double.IsNaN(itemPercent))
			{
				s.SetItemLabel(answersCount - i - 1, String.Format(ChartLabelFormat, i+1,0));
				literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text), 0);
			}
			else
			{
				s.SetItemLabel(answersCount - i - 1, String.Format(ChartLabelFormat, i+1,itemPercent.ToString("#0.##")));
				literal.Text = String.Format(LabelFormat, System.Web.HttpUtility.HtmlEncode(question.Answers[i].Text), itemPercent.ToString("#0.##"));
			}
		}


		protected override void CreateChildControls()
		{
			Guid id = this.PollId;

			// Get the poll 
			Poll poll = Manager.GetPollById(PollId);
			// The manager's transaction is committed right after the poll is read, before any
			// controls are built from it.
			Manager.Transaction.Commit();

			if (ShowTitle)
			{
				HtmlGenericControl title = new HtmlGenericControl("h4");
				title.InnerText = poll.Title;
				this.Controls.Add(title);
			}
			// Sorting here fixes the order of the question headings; answers are sorted per
			// question below, and every list and label follows that order.
			poll.Questions.Sort("SortOrder", ListSortDirection.Ascending);

			foreach (Question question in poll.Questions)
			{
				HtmlGenericControl qdiv = new HtmlGenericControl("h5");
				qdiv.InnerText = question.Text;
				this.Controls.Add(qdiv);

				question.Answers.Sort("SortOrder", ListSortDirection.Ascending);
				
				// An empty CssClass becomes "ResultsBox"; after the first question the value is
				// already set, so later passes keep it.
				string s = String.IsNullOrEmpty(this.CssClass) ? "ResultsBox": this.CssClass;
				this.CssClass = s;

				if(UseLegend)
				{
					RenderWithLegend(question);

				}
				else
				{
					RenderWithoutLegend(question);
				}
				
			}

		}
	}
}
