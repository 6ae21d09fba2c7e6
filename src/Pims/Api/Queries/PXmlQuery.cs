using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace Pims.Api.Queries
{
	/// <summary>The form a query text is written in.</summary>
	public enum InputType
	{
		Json,
		Xml
	}

	/// <summary>
	/// A query: the items of one feature (From), the values to return (Select), and paging. The XML
	/// form is <c>&lt;Query&gt;&lt;Select Index="0" MaxCount="10"&gt;&lt;Feature id="Name"/&gt;&lt;/Select&gt;&lt;From id="Product"/&gt;&lt;/Query&gt;</c>;
	/// the JSON form is the same tree, with attributes as properties.
	/// </summary>
	public class PXmlQuery
	{
		/// <summary>Parses the query; a text that can't be parsed or has no From throws PDeveloperException.</summary>
		public PXmlQuery(string queryText, InputType inputType)
		{
			XElement root;
			try
			{
				root = (inputType == InputType.Json ? JsonConvert.DeserializeXNode(queryText) : XDocument.Parse(queryText)).Root;
			}
			catch (Exception exception) when (exception is JsonException || exception is XmlException)
			{
				throw new PDeveloperException("The query could not be parsed: " + exception.Message);
			}
			From = valueOf(root.Element("From"), "id");
			if (root.Name != "Query" || string.IsNullOrEmpty(From))
			{
				throw new PDeveloperException("The query must be a Query with a From feature.");
			}
			XElement select = root.Element("Select");
			Select = new PQuerySelect
			{
				Index = int.TryParse(valueOf(select, "Index"), out int index) ? index : 0,
				MaxCount = int.TryParse(valueOf(select, "MaxCount"), out int maxCount) ? maxCount : (int?)null,
				Features = select?.Elements("Feature").Select(f => valueOf(f, "id")).ToList() ?? new List<string>()
			};
		}

		/// <summary>The feature (kind) of the items queried.</summary>
		public string From { get; }

		public PQuerySelect Select { get; }

		/// <summary>An attribute in the XML form, an element where it came from JSON.</summary>
		private static string valueOf(XElement element, string name)
		{
			return (string)element?.Attribute(name) ?? (string)element?.Element(name);
		}
	}

	/// <summary>The values to return and the page: from Index, at most MaxCount items (null: all).</summary>
	public class PQuerySelect
	{
		public int Index { get; set; }
		public int? MaxCount { get; set; }
		public List<string> Features { get; set; }
	}
}
