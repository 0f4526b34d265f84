/*
 * Keeps named settings in an XML document as setting elements under a settings root, each with a
 * name attribute and a text value. The typed Get overloads read through the one-argument Get. When
 * a name is missing, they write the default back with Put, so the document holds it from then on.
 * Put creates the root and the element on first use. Saving is left to subclasses through Write.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor {
	using System;
	using System.Xml;

	public class Configuration : XmlDocument {
		#region Constructor
		public Configuration() : base() { }
		#endregion

		#region 'Write'
		/// <summary>
		/// Subclasses must override this, because the base version always throws.
		/// </summary>
		public virtual void Write() {
			throw new Exception("Must be implemented by subclass");
		}
		#endregion

		#region 'Get'
		public int Get(string aString, int defaultValue) {
			string a = Get(aString);
			if (a == null)
				Put(aString, defaultValue.ToString());
			try {
				return (a == null) ? defaultValue : int.Parse(a);
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
				return defaultValue;
			}
		}
		public bool Get(string aString, bool defaultValue) {
			string a = Get(aString);
			if (a == null) Put(aString, defaultValue);
			// The comparison ignores case, so "True" gives true, while any other text, such as
			// "yes" or "1", gives false.
			return (a == null) ? defaultValue : a.ToLower().Equals("true");
		}
		public string Get(string aString, string defaultValue) {
			string a = Get(aString);
			if (a == null) Put(aString, defaultValue);
			return (a == null) ? defaultValue : a;
		}
		public string Get(string aString) {
			XmlNode p = this.SelectSingleNode("//setting[@name='" + aString + "']");
			// Null means no setting has that name. A setting with no text gives "".
			return (p == null) ? null : p.InnerText;
		}
		#endregion

		#region 'Put'
		public void Put(string aName, int aValue) {
			this.Put(aName, aValue.ToString());
		}
		public void Put(string aName, bool aValue) {
			this.Put(aName, aValue.ToString());
		}

		public void Put(string aName, string aValue) {
			try {
				Console.WriteLine("Putting " + aName + "::" + aValue);
				if (this.DocumentElement == null) {
					XmlElement root = this.CreateElement("settings");
					this.AppendChild(root);
				}
				XmlNode aNode = this.SelectSingleNode("//setting[@name='" + aName + "']");
				if (aNode == null) {
					XmlElement parent = this.CreateElement("setting");
					XmlAttribute attr = this.CreateAttribute("name");
					attr.Value = aName;
					parent.Attributes.Append(attr);
					// The "value" text is a placeholder that is replaced at once by aValue.
					XmlNode newNode = this.CreateTextNode("value");
					newNode.Value = aValue;
					parent.AppendChild(newNode);
					this.DocumentElement.AppendChild(parent);
				} else {
					XmlNode theValue = null;
					if (aNode.ChildNodes.Count == 0) {
						theValue = this.CreateTextNode("value");
						aNode.AppendChild(theValue);
					} else {
						// An existing setting keeps its first child, and only that child's value
						// is replaced.
						theValue = aNode.ChildNodes[0];
					}
					theValue.Value = aValue;
				}
			} catch (Exception e) {
				// Errors are written to the console and swallowed, so the caller gets no sign that
				// Put failed.
				Console.WriteLine(e.ToString());
			}
		}
		#endregion

	}
}
