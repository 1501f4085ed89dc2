/*
 * Builds a self-contained HTML comparison report from a schema-diff XML document, static-data byte
 * tables and a set of warnings. DefaultHtmlReportGenerator checks its inputs and hands them to a
 * model generator. That generator selects XML difference elements by status (different, onlyin1,
 * onlyin2, equal), turns each into a modified, created, dropped or identical object model, and
 * appends the matching static-data tables. It then adds counts, source and target descriptions and
 * a Base64 product image. The model is serialized to camel-cased JSON and substituted, with a
 * Base64 favicon, into an embedded HTML template by replacing placeholder tokens. Throughout, id 1
 * in the XML is the source side and id 2 the target side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZalriLio.Compare.Report.Models;
using System.Text.RegularExpressions;
namespace ZalriLio.Compare.Report
{
	/// <summary>
	/// Turns a stream's bytes into a Base64 string so images can be embedded directly in the
	/// report.
	/// </summary>
	internal static class Base64ImageEncoder
	{
		/// <summary>
		/// Reads from the stream's current position to its end and leaves the stream open;
		/// disposing it is the caller's job. For example, 3 input bytes become 4 Base64 characters.
		/// </summary>
		public static string Encode(Stream imageStream)
		{
			return Convert.ToBase64String(Base64ImageEncoder.ReadFully(imageStream));
		}

		private static byte[] ReadFully(Stream input)
		{
			// Copies in 16 KB chunks until Read returns 0, so streams of unknown length, which may
			// return fewer bytes per call, are still read completely.
			byte[] buffer = new byte[16384];
			using (MemoryStream memoryStream = new MemoryStream())
			{
				int bytesRead;
				while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					memoryStream.Write(buffer, 0, bytesRead);
				}
				return memoryStream.ToArray();
			}
		}
	}

	/// <summary>
	/// Maps the diff XML and static-data tables onto the report model classes. Every
	/// Generate*Models method returns a materialized list with XML-derived entries first, followed
	/// by static-data entries.
	/// </summary>
	internal class DefaultSqlComparisonReportModelGenerator : ISqlComparisonReportModelGenerator
	{
		public SqlComparisonReportModel GenerateModel(XDocument diffReportXml, StaticDataInfo staticDataInfo, IEnumerable<CompareWarning> warnings, string updateSql, DateTimeOffset reportCreationDate, bool includeIdenticalObjectsInReport, string productName, Stream imageSource, string helpUrl, string feedbackUrl, string showIdenticalHelpUrl, bool hideIdenticalsIfNone, string licensingMessage)
		{
			// Each static-data query below is lazy and only runs when the matching Generate*Models
			// call calls ToList on it.
			IList<ModifiedSqlObjectModel> modifiedObjects = this.GenerateModifiedObjectModels(diffReportXml, this.GetModifiedStaticData(staticDataInfo));
			IList<CreatedSqlObjectModel> createdObjects = this.GenerateCreatedObjectModels(diffReportXml, this.GetCreatedStaticData(staticDataInfo));
			IList<DroppedSqlObjectModel> droppedObjects = this.GenerateDroppedObjectModels(diffReportXml, this.GetDroppedStaticData(staticDataInfo));
			// Identical objects are always built so the counts include them, even when they are
			// left out of the model further down.
			IList<IdenticalSqlObjectModel> identicalObjects = this.GenerateIdenticalObjectModels(diffReportXml, this.GetIdenticalStaticData(staticDataInfo));
			string productImage = Base64ImageEncoder.Encode(imageSource);
			// Passing null instead of the identical list drops those objects from the JSON when
			// includeIdenticalObjectsInReport is false, but ObjectCountsModel still reports how
			// many there were.
			return new SqlComparisonReportModel(reportCreationDate.UtcDateTime, this.GenerateDataSourceModel(diffReportXml, DefaultSqlComparisonReportModelGenerator.SourceOrTarget.Source), this.GenerateDataSourceModel(diffReportXml, DefaultSqlComparisonReportModelGenerator.SourceOrTarget.Target), new ObjectCountsModel(modifiedObjects.Count, createdObjects.Count, droppedObjects.Count, identicalObjects.Count), modifiedObjects, createdObjects, droppedObjects, includeIdenticalObjectsInReport ? identicalObjects : null, this.GenerateWarningModels(warnings), updateSql, productName, productImage, helpUrl, feedbackUrl, showIdenticalHelpUrl, hideIdenticalsIfNone, licensingMessage);
		}

		/// <summary>
		/// Keeps only names from the modified list that exist in both dictionaries, so a name
		/// without data on either side is skipped instead of throwing KeyNotFoundException. A name
		/// listed twice produces two entries. Before is filled from target data and After from
		/// source data, matching the order used for XML differences.
		/// </summary>
		private IEnumerable<ModifiedSqlObjectModel> GetModifiedStaticData(StaticDataInfo staticDataInfo)
		{
			return from tableName in (from x in staticDataInfo.ModifiedStaticDataTableNames
			where staticDataInfo.SourceStaticData.ContainsKey(x)
			select x).Where(new Func<string, bool>(staticDataInfo.TargetStaticData.ContainsKey))
			select new ModifiedSqlObjectModel(StaticDataObjectType, this.GetObjectInfoFromTableName(tableName), this.GetObjectInfoFromTableName(tableName), GetContent(staticDataInfo.TargetStaticData[tableName]), GetContent(staticDataInfo.SourceStaticData[tableName]));
		}

		/// <summary>
		/// Splits a bracketed two-part name on the regex, then turns escaped "]]" back into "]".
		/// For example, "[dbo].[My]]Table]" gives owner "dbo" and name "My]Table". Any name not in
		/// that exact form, such as "dbo.Table", yields empty owner and name rather than an error.
		/// </summary>
		private SqlObjectInformationModel GetObjectInfoFromTableName(string tableName)
		{
			Match match = this._tableNameRegex.Match(tableName);
			SqlObjectInformationModel result;
			if (match.Success)
			{
				string owner = match.Groups["owner"].Value.Replace("]]", "]");
				string name = match.Groups["name"].Value.Replace("]]", "]");
				result = new SqlObjectInformationModel(owner, name);
			}
			else
			{
				result = new SqlObjectInformationModel(string.Empty, string.Empty);
			}
			return result;
		}

		/// <summary>
		/// Tables present only on the source side count as created; their content comes from the
		/// source data.
		/// </summary>
		private IEnumerable<CreatedSqlObjectModel> GetCreatedStaticData(StaticDataInfo staticDataInfo)
		{
			return from tableName in staticDataInfo.SourceStaticData.Keys
			where !staticDataInfo.TargetStaticData.ContainsKey(tableName)
			select new CreatedSqlObjectModel(StaticDataObjectType, GetContent(staticDataInfo.SourceStaticData[tableName]), this.GetObjectInfoFromTableName(tableName));
		}

		/// <summary>
		/// Tables present only on the target side count as dropped; their content comes from the
		/// target data.
		/// </summary>
		private IEnumerable<DroppedSqlObjectModel> GetDroppedStaticData(StaticDataInfo staticDataInfo)
		{
			return from tableName in staticDataInfo.TargetStaticData.Keys
			where !staticDataInfo.SourceStaticData.ContainsKey(tableName)
			select new DroppedSqlObjectModel(StaticDataObjectType, GetContent(staticDataInfo.TargetStaticData[tableName]), this.GetObjectInfoFromTableName(tableName));
		}

		/// <summary>
		/// Tables present on both sides but not named in the modified list count as identical, and
		/// the source copy supplies the content.
		/// </summary>
		private IEnumerable<IdenticalSqlObjectModel> GetIdenticalStaticData(StaticDataInfo staticDataInfo)
		{
			return from table in (from tableName in staticDataInfo.SourceStaticData.Keys
			where staticDataInfo.TargetStaticData.ContainsKey(tableName)
			select tableName).Where((string tableName) => !staticDataInfo.ModifiedStaticDataTableNames.Contains(tableName))
			select new IdenticalSqlObjectModel(StaticDataObjectType, GetContent(staticDataInfo.SourceStaticData[table]), this.GetObjectInfoFromTableName(table));
		}

		/// <summary>
		/// Decodes UTF-8 and splits on both CRLF and LF, so files with either line ending give the
		/// same lines. StringSplitOptions.None keeps empty lines, so "a\r\nb\n" becomes "a", "b"
		/// and a final "".
		/// </summary>
		private static IEnumerable<string> GetContent(byte[] content)
		{
			return Encoding.UTF8.GetString(content).Split(new string[]
			{
				"\r\n",
				"\n"
			}, StringSplitOptions.None);
		}

		/// <summary>
		/// Expects the chosen datasource element to be present; if it is missing, dataSourceElement
		/// is null and the attribute lookup that follows fails.
		/// </summary>
		public DataSourceModel GenerateDataSourceModel(XDocument diffReportXml, DefaultSqlComparisonReportModelGenerator.SourceOrTarget sourceOrTarget)
		{
			string dataSourceXPath = (sourceOrTarget == DefaultSqlComparisonReportModelGenerator.SourceOrTarget.Source) ? "/comparison/datasources/datasource[@id='1']" : "/comparison/datasources/datasource[@id='2']";
			XElement dataSourceElement = diffReportXml.XPathSelectElement(dataSourceXPath);
			string sourceType = DefaultSqlComparisonReportModelGenerator.GetAttributeValue(dataSourceElement, "type");
			string server = DefaultSqlComparisonReportModelGenerator.GetElementValue(dataSourceElement, "server");
			string database = DefaultSqlComparisonReportModelGenerator.GetElementValue(dataSourceElement, "database");
			// A scripts folder or live database is described by its database value alone. Any
			// other or missing type falls through to a "server-database" description, for example
			// "s1-db", where a missing element adds nothing around the dash.
			if (sourceType == "folder")
			{
				return new DataSourceModel(DataSourceType.ScriptsFolder, database);
			}
			if (sourceType == "live")
			{
				return new DataSourceModel(DataSourceType.Database, database);
			}
			return new DataSourceModel(DataSourceType.Unknown, string.Concat(new string[]
			{
				server,
				"-",
				database
			}));
		}

		/// <summary>
		/// Copies severity and details into report models and materializes the list once, so later
		/// enumeration does not go back to the caller's sequence.
		/// </summary>
		public IEnumerable<WarningModel> GenerateWarningModels(IEnumerable<CompareWarning> warnings)
		{
			return (from x in warnings
			select new WarningModel(x.Severity, x.Details)).ToList<WarningModel>();
		}

		public IList<ModifiedSqlObjectModel> GenerateModifiedObjectModels(XDocument diffReportXml, IEnumerable<ModifiedSqlObjectModel> modifiedStaticData)
		{
			return (from x in diffReportXml.XPathSelectElements("/comparison/differences/difference[@status='different']")
			select this.GenerateModifiedObjectModel(x)).Concat(modifiedStaticData).ToList<ModifiedSqlObjectModel>();
		}

		/// <summary>
		/// Builds two columns of text lines from the comparison strings. A line marked different
		/// where one side is blank or whitespace adds only the non-blank side, so the columns can
		/// end up with different lengths. Every other line, including different lines where both
		/// sides are blank or both are filled, adds one entry to each column. A missing left or
		/// right element adds null.
		/// </summary>
		public ModifiedSqlObjectModel GenerateModifiedObjectModel(XElement differenceElement)
		{
			string objectType = this.GetObjectType(differenceElement);
			SqlObjectInformationModel atSource = this.GenerateObjectInformationModel(differenceElement.XPathSelectElement("./object[@id='1']"));
			SqlObjectInformationModel atTarget = this.GenerateObjectInformationModel(differenceElement.XPathSelectElement("./object[@id='2']"));
			List<string> leftLines = new List<string>();
			List<string> rightLines = new List<string>();
			foreach (XElement line in differenceElement.XPathSelectElements("./comparisonstrings/line"))
			{
				string left = DefaultSqlComparisonReportModelGenerator.GetElementValue(line, "left");
				string right = DefaultSqlComparisonReportModelGenerator.GetElementValue(line, "right");
				if (DefaultSqlComparisonReportModelGenerator.GetAttributeValue(line, "type") == "different")
				{
					bool leftIsBlank = string.IsNullOrWhiteSpace(left);
					bool rightIsBlank = string.IsNullOrWhiteSpace(right);
					// For example, left "" and right "GO" adds "GO" to rightLines and nothing to
					// leftLines.
					if (leftIsBlank && !rightIsBlank)
					{
						rightLines.Add(right);
						continue;
					}
					else
					{
						if (rightIsBlank && !leftIsBlank)
						{
							leftLines.Add(left);
							continue;
						}
					}
				}
				leftLines.Add(left);
				rightLines.Add(right);
			}
			// rightLines, the target (id 2) text, becomes Before, and leftLines, the source (id 1)
			// text, becomes After.
			return new ModifiedSqlObjectModel(objectType, atSource, atTarget, rightLines, leftLines);
		}

		public IList<CreatedSqlObjectModel> GenerateCreatedObjectModels(XDocument diffReportXml, IEnumerable<CreatedSqlObjectModel> created)
		{
			return (from x in diffReportXml.XPathSelectElements("/comparison/differences/difference[@status='onlyin1']")
			select this.GenerateCreatedObjectModel(x)).Concat(created).ToList<CreatedSqlObjectModel>();
		}

		/// <summary>
		/// An object that exists only in the source (id 1) takes its content from the left-hand
		/// strings.
		/// </summary>
		public CreatedSqlObjectModel GenerateCreatedObjectModel(XElement differenceElement)
		{
			string objectType = this.GetObjectType(differenceElement);
			SqlObjectInformationModel atSource = this.GenerateObjectInformationModel(differenceElement.XPathSelectElement("./object[@id='1']"));
			List<string> content = (from x in differenceElement.XPathSelectElements("./comparisonstrings/line/left")
			select x.Value).ToList<string>();
			return new CreatedSqlObjectModel(objectType, content, atSource);
		}

		public IList<DroppedSqlObjectModel> GenerateDroppedObjectModels(XDocument diffReportXml, IEnumerable<DroppedSqlObjectModel> dropped)
		{
			return (from x in diffReportXml.XPathSelectElements("/comparison/differences/difference[@status='onlyin2']")
			select this.GenerateDroppedObjectModel(x)).Concat(dropped).ToList<DroppedSqlObjectModel>();
		}

		/// <summary>
		/// An object that exists only in the target (id 2) takes its content from the right-hand
		/// strings.
		/// </summary>
		public DroppedSqlObjectModel GenerateDroppedObjectModel(XElement differenceElement)
		{
			string objectType = this.GetObjectType(differenceElement);
			SqlObjectInformationModel atTarget = this.GenerateObjectInformationModel(differenceElement.XPathSelectElement("./object[@id='2']"));
			List<string> content = (from x in differenceElement.XPathSelectElements("./comparisonstrings/line/right")
			select x.Value).ToList<string>();
			return new DroppedSqlObjectModel(objectType, content, atTarget);
		}

		public IList<IdenticalSqlObjectModel> GenerateIdenticalObjectModels(XDocument diffReportXml, IEnumerable<IdenticalSqlObjectModel> identical)
		{
			return (from x in diffReportXml.XPathSelectElements("/comparison/differences/difference[@status='equal']")
			select this.GenerateIdenticalObjectModel(x)).Concat(identical).ToList<IdenticalSqlObjectModel>();
		}

		/// <summary>
		/// Identical objects take the left-hand strings, which are the source-side copy.
		/// </summary>
		public IdenticalSqlObjectModel GenerateIdenticalObjectModel(XElement differenceElement)
		{
			string objectType = this.GetObjectType(differenceElement);
			SqlObjectInformationModel atSource = this.GenerateObjectInformationModel(differenceElement.XPathSelectElement("./object[@id='1']"));
			List<string> content = (from x in differenceElement.XPathSelectElements("./comparisonstrings/line/left")
			select x.Value).ToList<string>();
			return new IdenticalSqlObjectModel(objectType, content, atSource);
		}

		/// <summary>
		/// The owner comes from an attribute and is null when that attribute is missing or empty;
		/// the name is the element's full text value. A null element throws.
		/// </summary>
		public SqlObjectInformationModel GenerateObjectInformationModel(XElement objectElement)
		{
			string owner = DefaultSqlComparisonReportModelGenerator.GetAttributeValue(objectElement, "owner");
			string name = objectElement.Value;
			return new SqlObjectInformationModel(owner, name);
		}

		/// <summary>
		/// Returns null, not an empty string, when the child element is missing, so callers can
		/// tell absent from empty.
		/// </summary>
		private static string GetElementValue(XContainer container, string name)
		{
			XElement xelement = container.Element(name);
			if (xelement != null)
			{
				return xelement.Value;
			}
			return null;
		}

		/// <summary>
		/// A missing attribute and an empty one are both reported as null, so comparisons such as
		/// == "folder" fail in the same way for both.
		/// </summary>
		private static string GetAttributeValue(XElement element, string name)
		{
			XAttribute xattribute = element.Attribute(name);
			if (xattribute != null && !string.IsNullOrEmpty(xattribute.Value))
			{
				return xattribute.Value;
			}
			return null;
		}

		/// <summary>
		/// Turns the XML object type into a display label. A missing or whitespace type gives null.
		/// Two compound names get spaced labels, and anything else only has its first letter
		/// upper-cased, so "table" becomes "Table".
		/// </summary>
		private string GetObjectType(XElement differenceElement)
		{
			string objectType = DefaultSqlComparisonReportModelGenerator.GetAttributeValue(differenceElement, "objecttype");
			if (string.IsNullOrWhiteSpace(objectType))
			{
				return null;
			}
			if (objectType != null)
			{
				if (objectType == "storedprocedure")
				{
					return "Stored procedure";
				}
				if (objectType == "securitypolicy")
				{
					return "Security policy";
				}
			}
			return char.ToUpperInvariant(objectType[0]).ToString() + objectType.Substring(1);
		}

		private const string StaticDataObjectType = "Static data";

		/// <summary>
		/// Matches any run of characters that are either not "]" or the escaped pair "]]". This
		/// lets a bracketed identifier contain a literal "]".
		/// </summary>
		private const string EscapedIdentifierPattern = "([^]]|]])*";

		/// <summary>
		/// Anchored at both ends, so the whole string must be exactly two bracketed parts joined by
		/// a dot.
		/// </summary>
		private readonly Regex _tableNameRegex = new Regex(string.Format("^\\[(?<owner>{0})]\\.\\[(?<name>{0})]$", EscapedIdentifierPattern));

		/// <summary>
		/// Target takes the implicit value 2, in line with the source and target datasource ids in
		/// the XML.
		/// </summary>
		public enum SourceOrTarget
		{
			Source = 1,
			Target
		}
	}

	/// <summary>
	/// Public entry point. It holds the model generator and template text, and exposes settable
	/// link and display options that are copied into each model it generates.
	/// </summary>
	public class DefaultHtmlReportGenerator : IHtmlReportGenerator
	{
		public string HelpUrl { get; set; }

		public string FeedbackUrl { get; set; }

		public string ShowIdenticalHelpUrl { get; set; }

		public bool HideIdenticalsIfNone { get; set; }

		public string LicensingMessage { get; set; }

		/// <summary>
		/// Loads the embedded template and sets the default links. HideIdenticalsIfNone stays false
		/// and LicensingMessage stays null unless the caller sets them.
		/// </summary>
		public DefaultHtmlReportGenerator() : this(new DefaultSqlComparisonReportModelGenerator(), DefaultHtmlReportGenerator.GetDefaultReportTemplate())
		{
			this.HelpUrl = DefaultHelpUrl;
			this.FeedbackUrl = DefaultFeedbackUrl;
			this.ShowIdenticalHelpUrl = DefaultShowIdenticalHelpUrl;
		}

		internal DefaultHtmlReportGenerator(ISqlComparisonReportModelGenerator sqlComparisonReportModelGenerator, string reportTemplate)
		{
			if (sqlComparisonReportModelGenerator == null)
			{
				throw new ArgumentNullException("sqlComparisonReportModelGenerator");
			}
			if (reportTemplate == null)
			{
				throw new ArgumentNullException("reportTemplate");
			}
			this._sqlComparisonReportModelGenerator = sqlComparisonReportModelGenerator;
			this._reportTemplate = reportTemplate;
		}

		/// <summary>
		/// Required arguments are checked here before any work starts. The optional link,
		/// visibility and licensing properties are passed through unchecked.
		/// </summary>
		public string GenerateReport(XDocument diffReportXml, StaticDataInfo staticDataInfo, IEnumerable<CompareWarning> warnings, string updateSql, DateTimeOffset reportCreationDate, bool includeIdenticalObjectsInReport, string productName, Stream imageSource)
		{
			if (diffReportXml == null)
			{
				throw new ArgumentNullException("diffReportXml");
			}
			if (staticDataInfo == null)
			{
				throw new ArgumentNullException("staticDataInfo");
			}
			if (warnings == null)
			{
				throw new ArgumentNullException("warnings");
			}
			if (updateSql == null)
			{
				throw new ArgumentNullException("updateSql");
			}
			if (productName == null)
			{
				throw new ArgumentNullException("productName");
			}
			if (imageSource == null)
			{
				throw new ArgumentNullException("imageSource");
			}
			// The model is serialized without indentation so the page stays compact.
			string modelJson = this._sqlComparisonReportModelGenerator.GenerateModel(diffReportXml, staticDataInfo, warnings, updateSql, reportCreationDate, includeIdenticalObjectsInReport, productName, imageSource, this.HelpUrl, this.FeedbackUrl, this.ShowIdenticalHelpUrl, this.HideIdenticalsIfNone, this.LicensingMessage).ToJson(false);
			// string.Replace substitutes every occurrence of the token, so the template may
			// reference the model in several places.
			string reportWithModel = this._reportTemplate.Replace(DiffJsonModelToken, modelJson);
			// The embedded icon is read and encoded again on each report.
			string favicon = DefaultHtmlReportGenerator.GetFavicon();
			return reportWithModel.Replace(FaviconModelToken, favicon);
		}

		private static string GetFavicon()
		{
			using (Stream manifestResourceStream = typeof(DefaultHtmlReportGenerator).Assembly.GetManifestResourceStream("Gatebase icon red.ico"))
			{
				return Base64ImageEncoder.Encode(manifestResourceStream);
			}
		}

		/// <summary>
		/// Reads the whole embedded template as UTF-8 text once, when the parameterless constructor
		/// runs.
		/// </summary>
		private static string GetDefaultReportTemplate()
		{
			using (Stream manifestResourceStream = typeof(DefaultHtmlReportGenerator).Assembly.GetManifestResourceStream("index-prod.html"))
			{
				using (StreamReader streamReader = new StreamReader(manifestResourceStream, Encoding.UTF8))
				{
					return streamReader.ReadToEnd();
				}
			}
		}

		internal const string DefaultHelpUrl = "http://www.toolvendor.example/sqlreleasedocs";

		internal const string DefaultFeedbackUrl = "http://www.toolvendor.example/support/sqlrelease/uservoice";

		internal const string DefaultShowIdenticalHelpUrl = "http://www.toolvendor.example/sqlrelease/identicalobjects";

		/// <summary>
		/// Placeholders in the template that GenerateReport replaces with the JSON model and the
		/// favicon Base64 data.
		/// </summary>
		internal const string DiffJsonModelToken = "$diffJsonModel$";

		internal const string FaviconModelToken = "$favicon$";

		private readonly ISqlComparisonReportModelGenerator _sqlComparisonReportModelGenerator;

		private readonly string _reportTemplate;
	}

	internal static class JsonExtensions
	{
		/// <summary>
		/// Uses camel-cased property names, keeps null and default values so the JSON always has
		/// the same fields, and writes dates in ISO form with their kind preserved, so the UTC
		/// creation date ends in Z. EscapeHtml writes characters such as &lt; and &gt; as Unicode
		/// escapes, so the JSON can be placed inside the HTML page.
		/// </summary>
		internal static string ToJson(this object target, bool indented = false)
		{
			return JsonConvert.SerializeObject(target, new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Include,
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
				DefaultValueHandling = DefaultValueHandling.Include,
				StringEscapeHandling = StringEscapeHandling.EscapeHtml,
				Formatting = (indented ? Formatting.Indented : Formatting.None),
				ContractResolver = new CamelCasePropertyNamesContractResolver()
			});
		}

		/// <summary>
		/// Uses Json.NET's default settings rather than the camel-case settings above.
		/// </summary>
		internal static T FromJson<T>(this string serialisation)
		{
			return JsonConvert.DeserializeObject<T>(serialisation);
		}
	}

	public class CompareWarning
	{
		public string Severity { get; private set; }

		public string Details { get; private set; }

		public CompareWarning(string severity, string details)
		{
			this.Severity = severity;
			this.Details = details;
		}

		/// <summary>
		/// Formats as "(severity) details", for example "(High) Column dropped".
		/// </summary>
		public override string ToString()
		{
			return string.Format("({0}) {1}", this.Severity, this.Details);
		}
	}

	public class StaticDataInfo
	{
		/// <summary>
		/// Returns a new instance with no tables on each access, so no caller shares another
		/// caller's dictionaries.
		/// </summary>
		public static StaticDataInfo Empty
		{
			get
			{
				return new StaticDataInfo(new Dictionary<string, byte[]>(), new Dictionary<string, byte[]>(), Enumerable.Empty<string>());
			}
		}

		/// <summary>
		/// Dictionaries are keyed by table name in bracketed "[owner].[name]" form and hold raw
		/// UTF-8 content. None of the three arguments may be null.
		/// </summary>
		public StaticDataInfo(IDictionary<string, byte[]> sourceStaticData, IDictionary<string, byte[]> targetStaticData, IEnumerable<string> modifiedStaticDataTableNames)
		{
			if (sourceStaticData == null)
			{
				throw new ArgumentNullException("sourceStaticData");
			}
			if (targetStaticData == null)
			{
				throw new ArgumentNullException("targetStaticData");
			}
			if (modifiedStaticDataTableNames == null)
			{
				throw new ArgumentNullException("modifiedStaticDataTableNames");
			}
			this.ModifiedStaticDataTableNames = modifiedStaticDataTableNames;
			this.TargetStaticData = targetStaticData;
			this.SourceStaticData = sourceStaticData;
		}

		public IEnumerable<string> ModifiedStaticDataTableNames { get; private set; }

		public IDictionary<string, byte[]> SourceStaticData { get; private set; }

		public IDictionary<string, byte[]> TargetStaticData { get; private set; }
	}
}
namespace ZalriLio.Compare.Report.Models
{
	/// <summary>
	/// Report entry for an object found only in the source, described by its source-side name.
	/// </summary>
	internal class CreatedSqlObjectModel : OneWayDiffSqlObjectModel
	{
		public SqlObjectInformationModel AtSource { get; private set; }

		public CreatedSqlObjectModel(string objectType, IEnumerable<string> content, SqlObjectInformationModel atSource) : base(objectType, content)
		{
			this.AtSource = atSource;
		}
	}

	/// <summary>
	/// Describes one side of the comparison by its kind and a text that is the database value or
	/// "server-database".
	/// </summary>
	internal class DataSourceModel
	{
		public DataSourceModel(DataSourceType type, string description)
		{
			this.Type = type;
			this.Description = description;
		}

		public DataSourceType Type { get; private set; }

		public string Description { get; private set; }
	}

	/// <summary>
	/// Report entry for an object found only in the target, described by its target-side name.
	/// </summary>
	internal class DroppedSqlObjectModel : OneWayDiffSqlObjectModel
	{
		public SqlObjectInformationModel AtTarget { get; private set; }

		public DroppedSqlObjectModel(string objectType, IEnumerable<string> content, SqlObjectInformationModel atTarget) : base(objectType, content)
		{
			this.AtTarget = atTarget;
		}
	}

	/// <summary>
	/// Report entry for an object that matches on both sides, described by its source-side name.
	/// </summary>
	internal class IdenticalSqlObjectModel : OneWayDiffSqlObjectModel
	{
		public SqlObjectInformationModel AtSource { get; private set; }

		public IdenticalSqlObjectModel(string objectType, IEnumerable<string> content, SqlObjectInformationModel atSource) : base(objectType, content)
		{
			this.AtSource = atSource;
		}
	}

	/// <summary>
	/// Holds names on both sides and two line sequences. As filled by the generator, Before is the
	/// target text and After is the source text, and the two can differ in length.
	/// </summary>
	internal class ModifiedSqlObjectModel : SqlObjectModel
	{
		public SqlObjectInformationModel AtSource { get; private set; }

		public SqlObjectInformationModel AtTarget { get; private set; }

		public IEnumerable<string> Before { get; private set; }

		public IEnumerable<string> After { get; private set; }

		public ModifiedSqlObjectModel(string objectType, SqlObjectInformationModel atSource, SqlObjectInformationModel atTarget, IEnumerable<string> before, IEnumerable<string> after) : base(objectType)
		{
			this.AtSource = atSource;
			this.AtTarget = atTarget;
			this.Before = before;
			this.After = after;
		}
	}

	/// <summary>
	/// Counts are taken before identical objects may be dropped from the model, so Identical can be
	/// non-zero while the list itself is null.
	/// </summary>
	internal class ObjectCountsModel
	{
		public ObjectCountsModel(int modified, int created, int dropped, int identical)
		{
			this.Modified = modified;
			this.Created = created;
			this.Dropped = dropped;
			this.Identical = identical;
		}

		public int Modified { get; private set; }

		public int Created { get; private set; }

		public int Dropped { get; private set; }

		public int Identical { get; private set; }
	}

	/// <summary>
	/// Base for entries that show text from just one side, as lines of content.
	/// </summary>
	public abstract class OneWayDiffSqlObjectModel : SqlObjectModel
	{
		public IEnumerable<string> Content { get; private set; }

		protected OneWayDiffSqlObjectModel(string objectType, IEnumerable<string> content) : base(objectType)
		{
			this.Content = content;
		}
	}
}
