// Stand-in for the TinyXmlReader plug-in: a forward-only reader over XML text, tag by tag.
// Read() moves to the next tag; Read(endTag) does the same but is false at the closing tag endTag.
// content is the text after the tag up to the next '<', trimmed.
public class TinyXmlReader
{
	private string m_strXml;
	private int m_iPos;

	public string tagName = "";
	public bool isOpeningTag;
	public string content = "";

	public TinyXmlReader(string xml)
	{
		m_strXml = xml ?? "";
	}

	public bool Read()
	{
		while(true)
		{
			int iStart = m_strXml.IndexOf('<', m_iPos);
			if(iStart < 0) return false;
			// A comment is skipped whole, whatever it holds.
			if(string.CompareOrdinal(m_strXml, iStart, "<!--", 0, 4) == 0)
			{
				int iCommentEnd = m_strXml.IndexOf("-->", iStart);
				if(iCommentEnd < 0) return false;
				m_iPos = iCommentEnd + 3;
				continue;
			}
			int iEnd = m_strXml.IndexOf('>', iStart);
			if(iEnd < 0) return false;
			m_iPos = iEnd + 1;
			string strTag = m_strXml.Substring(iStart + 1, iEnd - iStart - 1).Trim();
			// Declarations and comments are not tags.
			if(strTag.StartsWith("?") || strTag.StartsWith("!")) continue;
			isOpeningTag = !strTag.StartsWith("/");
			if(!isOpeningTag) strTag = strTag.Substring(1);
			int iSpace = strTag.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '/' });
			tagName = iSpace < 0 ? strTag : strTag.Substring(0, iSpace);
			int iNext = m_strXml.IndexOf('<', m_iPos);
			content = (iNext < 0 ? m_strXml.Substring(m_iPos) : m_strXml.Substring(m_iPos, iNext - m_iPos)).Trim();
			return true;
		}
	}

	public bool Read(string endTag)
	{
		if(!Read()) return false;
		return !(tagName == endTag && !isOpeningTag);
	}
}
