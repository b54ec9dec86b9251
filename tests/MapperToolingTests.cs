/*
 * Runs the mapper's tooling on the Tests.Model classes: it registers them with the class manager,
 * generates the C# of a class, writes the XML model, runs upgrade rules over it, verifies
 * annotations, saves and restores an object group and reads a dataConnections section. The
 * constructor calls TestModel.Register before each test, so every test finds the model registered.
 * Compile builds generated or hand-written source in memory against the mapper's assembly, and
 * GenerateReport collects the generator's errors. Temporary files are deleted in finally blocks
 * even when an assertion fails.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.CSharp;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;
using Norrinex.ORMapper.DataProviders;
using Norrinex.ORMapper.UpgradeTool;
using Tests.Model;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tooling jobs of the mapper (002_Base), each run through the mapper's own code on the test model.
	/// </summary>
	public class MapperToolingTests
	{
		public MapperToolingTests()
		{
			TestModel.Register();
		}

		#region Helpers

		/// <summary>
		/// Compiles source against the mapper into an in-memory assembly.
		/// </summary>
		private static CompilerResults Compile(CodeDomProvider cs, CodeCompileUnit unit, string source)
		{
			// References System.dll and the assembly of IOdbClass, so that compiled classes can
			// use the mapper's types and attributes.
			CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(IOdbClass).Assembly.Location });
			options.GenerateInMemory = true;
			// When a CodeDOM unit is given, it is compiled; when it is null, the source string is
			// compiled instead.
			CompilerResults built = unit != null ? cs.CompileAssemblyFromDom(options, unit) : cs.CompileAssemblyFromSource(options, source);
			// Joins the compiler errors one per line into the failure message.
			Assert.False(built.Errors.HasErrors, string.Join("\n", built.Errors.Cast<CompilerError>().Select(e => e.ToString())));
			return built;
		}

		private class GenerateReport : IGenerateReport
		{
			public readonly List<string> Errors = new List<string>();

			/// <summary>
			/// Errors are kept for the test to assert on; warnings are dropped and no services are
			/// offered.
			/// </summary>
			public void ReportError(GeneratorBase self, string error) { Errors.Add(error); }
			public void ReportWarning(GeneratorBase self, string warning) { }
			public object GetService(Type serviceType) { return null; }
		}

		private static void AddProperty(GeneratorBase cls, FieldValueAttribute attr, string name, NControlPropertyAttribute cp)
		{
			// The value attribute supplies the generator for its kind of property. Init gives it
			// the name and the control attribute, which is null for a plain column.
			PropertyGenerator pg = attr.PropertyGenerator();
			pg.Init(name, cp, MemberAttributes.Public);
			cls.ChildGenerators.Add(pg);
		}

		#endregion

		[Fact]
		public void ModelRegistersWithTheClassManager()
		{
			OdbClassManager.OdbClassInfo order = OdbClassManager.GetClassInfo(typeof(TestOrder), true);
			Assert.Equal("test_Order", order.TableName);
			// The class has one primary key, ID.
			Assert.Equal("ID", Assert.Single(order.PrimaryKeyProperties).PropertyName);
			Assert.Equal("Version", order.VersionProperty.PropertyName);
			Assert.Equal("test_Order_Name", Assert.Single(order.Indexes).Index);

			OdbClassManager.OdbQueryInfo byName = OdbClassManager.GetQueryInfo("GetTestOrders", true);
			Assert.Same(order, byName.ClassInfo);
			// The condition names are sorted so that the order of declaration does not matter.
			Assert.Equal(new[] { "Active", "Name" }, byName.Conditions.Select(c => c.Field.PropertyName).OrderBy(n => n).ToArray());

			// The condition through the link resolves to TestOrder.Name
			OdbClassManager.OdbQueryInfo lines = OdbClassManager.GetQueryInfo(typeof(GetLinesByOrderName), true);
			QueryConditionAttribute cond = Assert.Single(lines.Conditions).Condition;
			// The condition's target is the TestOrder class itself, and its field is Name.
			Assert.Same(order, cond.TargetClass(lines.ClassInfo));
			Assert.Equal("Name", cond.ConditionFieldInfo(lines.ClassInfo).PropertyName);

			Assert.NotNull(OdbClassManager.GetQueryInfo(typeof(TestOrders), true));
		}

		#region 1. Generate the C# of a persistent class

		[Fact]
		public void GeneratorWritesTheClassOfAnAnnotatedModel()
		{
			CodeDomProvider cs = new CSharpCodeProvider();
			// A NObjectAttribute with a table name yields a ClassGenBase as its class generator.
			ViewGenBase cls = new NObjectAttribute { TableName = "gen_Customer" }.ClassGenerator();
			Assert.IsType<ClassGenBase>(cls);
			cls.Init("Customer", null, new DataSourceAttribute(), cs);
			// ID is marked as the identity, while Name and Visits are plain columns, Name with a
			// length of 40.
			AddProperty(cls, new GuidValueAttribute(), "ID", new NControlPropertyAttribute(NControlPropertyTypes.Identity));
			AddProperty(cls, new StringValueAttribute { Length = 40 }, "Name", null);
			AddProperty(cls, new IntegerValueAttribute(), "Visits", null);

			CodeNamespace ns = new CodeNamespace("Generated");
			GenerateReport report = new GenerateReport();
			// DefineClassPhase writes the class into ns using the given CodeDOM provider.
			cls.GeneratePhase(new DefineClassPhase { CNamespace = ns, DomCompiler = cs }, report);

			StringWriter code = new StringWriter();
			// Renders the namespace as C# text, which the checks below search.
			cs.GenerateCodeFromNamespace(ns, code, new CodeGeneratorOptions());
			string text = code.ToString();

			Assert.Empty(report.Errors);
			Assert.Contains("public partial class Customer : Norrinex.ORMapper.Base.IOdbClass, System.ComponentModel.INotifyPropertyChanged", text);
			Assert.Contains("[Norrinex.ORMapper.Base.NObjectAttribute(TableName=\"gen_Customer\")]", text);
			Assert.Contains("[Norrinex.ORMapper.Base.NControlPropertyAttribute(Norrinex.ORMapper.Base.NControlPropertyTypes.Identity)]", text);
			Assert.Contains("public virtual System.Guid ID", text);
			Assert.Contains("public virtual string Name", text);
			Assert.Contains("public virtual int Visits", text);
			Assert.Contains("Norrinex.ORMapper.Base.ObKey Norrinex.ORMapper.Base.IOdbClass.GetPrimaryKey()", text);
			Assert.Contains("public class PrimaryKey : Norrinex.ORMapper.Base.ObKey", text);
			Assert.Contains("Norrinex.ORMapper.Base.OdbClassHelper.CreateClass(this, tran, provider, cache", text);
			Assert.Contains("serInfo.SetValue(\"Name\", this, this._fld__Name, this._org__Name, typeof(string))", text);
			// The length of 40 given for Name appears in the generated code as a LengthException
			// check.
			Assert.Contains("throw new Norrinex.ORMapper.Base.LengthException(\"Name\", 40)", text);

			// The generated source compiles against the mapper into a persistent class
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(ns);
			// Compiling the unit proves that the generated text is valid against the mapper.
			Type customer = Compile(cs, unit, null).CompiledAssembly.GetType("Generated.Customer");
			Assert.True(typeof(IOdbClass).IsAssignableFrom(customer));
			Assert.NotNull(customer.GetNestedType("PrimaryKey"));
		}

		#endregion

		#region 2. Write the XML model, 3. run upgrade rules over it

		private static XmlDocument WriteModelXml(out int count)
		{
			XmlDocument doc = new XmlDocument();
			// The root is in WriteXmlStruct's namespace with the prefix n, the same prefix the
			// XPath queries below use.
			XmlElement root = doc.CreateElement("n", "DataStruct", WriteXmlStruct.NN_Namespace);
			doc.AppendChild(root);
			// WriteXml writes the classes and queries of the assembly under the root and returns
			// how many it wrote.
			count = new WriteXmlStruct().WriteXml(root, new[] { typeof(TestOrder).Assembly }, "");
			return doc;
		}

		[Fact]
		public void WriteXmlStructDescribesClassesAndQueries()
		{
			int count;
			XmlDocument doc = WriteModelXml(out count);
			XmlNamespaceManager nm = new XmlNamespaceManager(doc.NameTable);
			nm.AddNamespace("n", WriteXmlStruct.NN_Namespace);
			XmlElement root = doc.DocumentElement;

			Assert.Equal(7, count);		// three classes, four declared queries
			XmlElement order = (XmlElement)root.SelectSingleNode("n:Class[@name='Tests.Model.TestOrder']", nm);
			Assert.NotNull(order);
			Assert.Equal("test_Order", order.GetAttribute("TableName"));
			Assert.Equal("Identity", ((XmlElement)order.SelectSingleNode("n:Property[@FieldName='ID']", nm)).GetAttribute("ControlType"));
			Assert.Equal("Version", ((XmlElement)order.SelectSingleNode("n:Property[@FieldName='Version']", nm)).GetAttribute("ControlType"));
			Assert.Equal("50", ((XmlElement)order.SelectSingleNode("n:Property[@FieldName='Name']", nm)).GetAttribute("Length"));
			Assert.Equal("1", ((XmlElement)order.SelectSingleNode("n:Index[@name='test_Order_Name']", nm)).GetAttribute("Unique"));
			Assert.Null(order.SelectSingleNode("n:Property[@FieldName='Lines']", nm));		// relations are not columns

			XmlElement line = (XmlElement)root.SelectSingleNode("n:Class[@name='Tests.Model.TestLine']", nm);
			Assert.Equal("test_Line", line.GetAttribute("TableName"));
			// The link to the order is stored as an OrderID column with its own index.
			Assert.Equal("OrderID", line.SelectSingleNode("n:Index[@name='li_Order_lnk']/n:IndexField/@FieldName", nm).Value);

			XmlElement query = (XmlElement)root.SelectSingleNode("n:Query[@QueryName='GetTestOrders']", nm);
			Assert.Equal("Tests.Model.TestOrder", query.GetAttribute("ItemClass"));
			Assert.Equal("Amount", query.GetAttribute("OrderBy"));
			// The query has two condition properties, Active and Name.
			Assert.Equal(2, query.SelectNodes("n:Property", nm).Count);
			Assert.NotNull(root.SelectSingleNode("n:Query[@QueryName='GetLinesByOrderName' and @ItemClass='Tests.Model.TestLine']", nm));
		}

		[Fact]
		public void UpgradeRulesTurnTheXmlModelIntoText()
		{
			int count;
			XmlDocument doc = WriteModelXml(out count);
			string xmlFile = Path.GetTempFileName();
			string rulesFile = Path.GetTempFileName();
			try
			{
				doc.Save(xmlFile);
				// Converter.Compile takes a path, so the rules go to a temporary file. Main
				// applies Table to each class and Query to each query. A table gives one line of
				// its columns, and the Identity column takes the Column rule with the when clause,
				// which puts a star before its name.
				File.WriteAllText(rulesFile,
					"/* the model as text **/\n" +
					"// one line per table, the key columns marked with a star\n" +
					"Main\n{\n\tFor('n:Class', 'Table')\n\tFor('n:Query', 'Query')\n}\n" +
					"Table\n{\n\t'table ' \"@TableName\" ':' For('n:Property', 'Column') '$NL$'\n}\n" +
					"Column when \"@ControlType='Identity'\"\n{\n\t' *' \"@FieldName\"\n}\n" +
					"Column\n{\n\t' ' \"@FieldName\"\n}\n" +
					"Query\n{\n\t'query ' \"@QueryName\" ' of ' \"@ItemClass\" '$NL$'\n}\n");

				Converter converter = new Converter();
				converter.Compile(rulesFile, typeof(Converter).Assembly);
				// $NL$ in the rules becomes this newline, which ends each line.
				converter.SetVar("NL", "\n");
				converter.Run("Main", converter.Open(xmlFile));

				// Sorting ordinally frees the checks from the order in which classes and queries
				// are visited; lines starting with "query" sort before those starting with
				// "table".
				string[] lines = converter.Output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				Array.Sort(lines, StringComparer.Ordinal);
				// Three tables and four queries, the same seven items that WriteXml counted.
				Assert.Equal(7, lines.Length);
				Assert.Equal("query GetLinesByOrder of Tests.Model.TestLine", lines[0]);
				Assert.Equal("query GetLinesByOrderName of Tests.Model.TestLine", lines[1]);
				Assert.Equal("query GetOrdersByFlag of Tests.Model.TestOrder", lines[2]);
				Assert.Equal("query GetTestOrders of Tests.Model.TestOrder", lines[3]);
				// Columns sorts the names as well, and "*ID" comes first because '*' sorts before
				// letters.
				Assert.Equal(new[] { "*ID", "OrderID", "Text" }, Columns(lines[4], "table test_Line:"));
				Assert.Equal(new[] { "*ID", "Active", "Amount", "Created", "Name", "Version" }, Columns(lines[5], "table test_Order:"));
				Assert.Equal(new[] { "*ID", "Deny", "Grant", "ItemID", "Role" }, Columns(lines[6], "table test_PagePermission:"));
			}
			finally
			{
				File.Delete(xmlFile);
				File.Delete(rulesFile);
			}
		}

		private static string[] Columns(string line, string prefix)
		{
			Assert.StartsWith(prefix, line);
			// Example: "table test_Line: *ID OrderID Text" gives *ID, OrderID and Text once the
			// prefix is cut off and the names are sorted.
			string[] cols = line.Substring(prefix.Length).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Array.Sort(cols, StringComparer.Ordinal);
			return cols;
		}

		#endregion

		#region 4. Verify an assembly's annotations

		/// <summary>
		/// A persistent class compiled at run time, so that its wrong annotations stay out of the test assembly:
		/// [DataSource(History=true)] without a Version property, [IntegerValue] on a string property.
		/// </summary>
		private const string WrongModel =
			"namespace WrongModel {\n" +
			"  [Norrinex.ORMapper.Base.NObject, Norrinex.ORMapper.Base.DataSource(History = true)]\n" +
			"  public class BadOrder {\n" +
			"    [Norrinex.ORMapper.Base.IntegerValue] public string Count { get { return null; } }\n" +
			"  }\n" +
			"}\n";

		[Fact]
		public void VerifyAssemblyAcceptsTheModelAndReportsWrongAnnotations()
		{
			VerifyAssembly good = new VerifyAssembly();
			// If verification fails, the message lists the error texts.
			Assert.True(good.Verify(typeof(TestOrder).Assembly), string.Join("; ", good.Errors.Select(e => e.Text)));

			VerifyAssembly bad = new VerifyAssembly();
			Assert.False(bad.Verify(Compile(new CSharpCodeProvider(), null, WrongModel).CompiledAssembly));
			// One error for each wrong annotation: one tied to the DataSource attribute and one to
			// the Count property.
			Assert.Equal(2, bad.Errors.Count);
			Assert.Contains(bad.Errors, e => e.Text.Contains("BadOrder") && e.RelatesTo is DataSourceAttribute);
			Assert.Contains(bad.Errors, e => e.Text.Contains("Count") && ((PropertyInfo)e.RelatesTo).Name == "Count");
		}

		#endregion

		#region 5. Save an object group and load it back

		[Fact]
		public void GroupSerializeSavesObjectsThatGroupLoaderRestores()
		{
			TransientDataProvider provider = new TransientDataProvider("tooling-groups");
			Transaction tran = new Transaction();
			ObDataCache cache = new ObDataCache();
			TestOrder order = new TestOrder { Name = "Order 1", Amount = 42, Active = true, Created = new DateTime(2024, 5, 6, 7, 8, 9) };
			order.Create(tran, provider, cache);
			List<TestLine> lines = new List<TestLine>();
			foreach (string text in new[] { "first", "second" })
			{
				TestLine line = new TestLine { Order_lnk = order, Text = text };
				line.Create(tran, provider, cache);
				lines.Add(line);
			}

			GroupSerialize gs = new GroupSerialize();
			gs.Add("order", order);
			gs.Add("lines", lines);
			// The same lines are added both as a list and as an array, so both kinds of collection
			// are restored.
			gs.Add("array", lines.ToArray());
			StringWriter saved = new StringWriter();
			gs.Save(saved);

			// Load into a new cache, as a postback does
			GroupLoader loader = new GroupLoader(provider, new ObDataCache(), null);
			// The loader reads the text saved above.
			loader.Load(new StringReader(saved.ToString()));

			TestOrder order2 = Assert.IsType<TestOrder>(loader.GetRoot("order"));
			// The restored order is a new object with the same ID and values, not the saved
			// instance.
			Assert.NotSame(order, order2);
			Assert.Equal(order.ID, order2.ID);
			Assert.Equal("Order 1", order2.Name);
			Assert.Equal(42, order2.Amount);
			Assert.True(order2.Active);
			Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), order2.Created);
			// The restored order is in the New state and belongs to the loader's transaction.
			Assert.Equal(OdbObjectStates.New, ((IOdbClass)order2).CurrentState);
			Assert.Same(loader.ToTransaction, ((IOdbClass)order2).CurrentTransaction);

			List<TestLine> lines2 = Assert.IsType<List<TestLine>>(loader.GetRoot("lines"));
			Assert.Equal(new[] { "first", "second" }, lines2.Select(l => l.Text).ToArray());
			// The links point at the loaded order, not the saved one, and that order's Lines
			// contains both lines.
			Assert.All(lines2, l => Assert.Same(order2, l.Order_lnk));
			Assert.Equal(2, order2.Lines.Count);
			// The array holds the same restored objects as the list, in the same order.
			Assert.Equal(lines2.ToArray(), Assert.IsType<TestLine[]>(loader.GetRoot("array")));
		}

		#endregion

		#region 6. Read a dataConnections section

		[Fact]
		public void DSConfigCreatesAndSetsUpTheConfiguredProvider()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file,
					"<configuration>\n" +
					"  <dataConnections>\n" +
					"    <connection active=\"true\" driver=\"Norrinex.ORMapper.DataProviders.SQLCommonProvider\" driverAssembly=\"Norrinex.Engine.V4.2\"\n" +
					"      source=\"tooling\" FactoryName=\"Npgsql\" ConnectionString=\"Host=127.0.0.1;Database=tooling\" ParamNameFormat=\":{0}\"/>\n" +
					"  </dataConnections>\n" +
					"</configuration>\n");

				DSConfig config = new DSConfig();
				config.ReadConfig(file);

				// The single connection becomes a SQLCommonProvider whose properties come from the
				// element's attributes, with source becoming DefaultSource.
				SQLCommonProvider provider = Assert.IsType<SQLCommonProvider>(Assert.Single(config.Connections));
				Assert.Equal("Npgsql", provider.FactoryName);
				Assert.Equal("Host=127.0.0.1;Database=tooling", provider.ConnectionString);
				Assert.Equal(":{0}", provider.ParamNameFormat);
				Assert.Equal("tooling", provider.DefaultSource);
				Assert.True(provider.Active);
				// Find by the source name returns that same provider.
				Assert.Same(provider, config.Find("tooling", true));
			}
			finally
			{
				File.Delete(file);
			}
		}

		#endregion
	}
}
