/*
 * Posts a SOAP request and fills a tree with the answer. RequestAsync builds the envelope at once
 * through buildEnvelope and writeChildren, then starts a coroutine on this component that posts it
 * and waits frame by frame; parse and addChildren turn the answer into nodes. The public fields
 * must be set before the call. The response tree is filled in place and never replaced, so the
 * caller keeps its own reference and checks its children on later frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// Makes a SOAP 1.1 call through WWW: the request tree's entries become the elements of
/// &lt;Service xmlns="ServiceNS"&gt; in the Body, and the children of the answer's node at the XPath
/// Details (prefix s: the SOAP envelope) are added to the response tree, which the caller polls.
/// A failure adds a single "HTTPError" entry with the reason instead.
/// </summary>
public class SoapObject : MonoBehaviour
{
	private const string EnvelopeNS = "http://schemas.xmlsoap.org/soap/envelope/";

	public string SoapUrl;
	public string Details;
	public string Service;
	public string ServiceNS;
	public string ActionHeader;

	public void RequestAsync(SimpleTree<DictionaryEntry> request, ref SimpleTree<DictionaryEntry> response, float timeout)
	{
		StartCoroutine(request_(SoapUrl, buildEnvelope(request), ActionHeader, Details, response, timeout));
	}

	private string buildEnvelope(SimpleTree<DictionaryEntry> request)
	{
		StringBuilder sb = new StringBuilder();
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.OmitXmlDeclaration = true;
		// Disposing the writer at the end of the using block flushes it into sb, so ToString must
		// come after the block.
		using(XmlWriter writer = XmlWriter.Create(new StringWriter(sb), settings))
		{
			writer.WriteStartElement("s", "Envelope", EnvelopeNS);
			writer.WriteStartElement("Body", EnvelopeNS);
			// With no prefix given, the writer declares ServiceNS as the default namespace here,
			// and the request elements written in the same namespace inherit it.
			writer.WriteStartElement(Service, ServiceNS);
			writeChildren(writer, request);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		return sb.ToString();
	}

	private void writeChildren(XmlWriter writer, SimpleTree<DictionaryEntry> node)
	{
		foreach(SimpleTree<DictionaryEntry> child in node.Children)
		{
			// A node with children writes only its children and drops its own value; a leaf whose
			// value is null becomes an empty element.
			writer.WriteStartElement((string)child.Value.Key, ServiceNS);
			if(child.Children.Count > 0)
				writeChildren(writer, child);
			else if(child.Value.Value != null)
				writer.WriteString(child.Value.Value.ToString());
			writer.WriteEndElement();
		}
	}

	private IEnumerator request_(string url, string envelope, string action, string details, SimpleTree<DictionaryEntry> response, float timeout)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "text/xml; charset=utf-8";
		headers["SOAPAction"] = "\"" + action + "\"";
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(envelope), headers);

		// This is real time, so a time scale of 0 during a pause does not stop the countdown; with
		// timeout 10, the Timeout entry is added 10 seconds after the request starts if no answer
		// has come.
		float endTime = Time.realtimeSinceStartup + timeout;
		while(!www.isDone && Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}

		if(!www.isDone)
		{
			response.Children.Add(new DictionaryEntry("HTTPError", "Timeout"));
		}
		else if(!string.IsNullOrEmpty(www.error))
		{
			response.Children.Add(new DictionaryEntry("HTTPError", www.error));
		}
		else
		{
			string error = parse(www.text, details, response);
			if(error != null)
				response.Children.Add(new DictionaryEntry("HTTPError", error));
		}
	}

	/// <summary>
	/// Returns the reason when the answer can't be read, else null.
	/// </summary>
	private static string parse(string xml, string details, SimpleTree<DictionaryEntry> response)
	{
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml(xml);
		}
		catch(XmlException e)
		{
			return e.Message;
		}

		XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
		ns.AddNamespace("s", EnvelopeNS);
		XmlNode node = doc.SelectSingleNode(details, ns);
		// A missing node or an empty one counts as a failure, so an empty result also gives an
		// HTTPError entry.
		if(node == null || !node.HasChildNodes)
			return "No " + details + " in the answer";

		addChildren(node, response);
		return null;
	}

	private static void addChildren(XmlNode node, SimpleTree<DictionaryEntry> tree)
	{
		foreach(XmlNode child in node.ChildNodes)
		{
			if(child.NodeType != XmlNodeType.Element)
				continue;

			// A child is a leaf when it holds no element: <a>5</a> becomes (a, "5"), while
			// <a><b>1</b></a> becomes (a, null) with the child (b, "1").
			bool leaf = true;
			foreach(XmlNode grandChild in child.ChildNodes)
				leaf &= grandChild.NodeType != XmlNodeType.Element;

			// LocalName drops any prefix, so paths given to getTreeValue use bare names.
			SimpleTree<DictionaryEntry> childTree = new SimpleTree<DictionaryEntry>(new DictionaryEntry(child.LocalName, leaf ? child.InnerText : null));
			if(!leaf)
				addChildren(child, childTree);
			tree.Children.Add(childTree);
		}
	}
}
