/*
 * Holds the state of one smart tag in plain get/set properties, with no validation. The state
 * covers the numeric tag type, the text to insert, the span it replaces, the declaration path and
 * completion context it came from, and an incompletes storage. A null or empty Text makes the tag
 * unacceptable to IsAcceptable.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.Shell;


namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
	public class SmartTagViewModel
	{
		public IIncompletesStorage IncompleteInfo
		{
			get
			{
				return incompletesInfo;
			}
			set
			{
				incompletesInfo = value;
			}
		}
		public TextSpan ReplacePosition
		{
			get
			{
				return m_replacePosition;
			}
			set
			{
				m_replacePosition = value;
			}
		}
		public int TagType
		{
			get
			{
				return m_tagType;
			}
			set
			{
				m_tagType = value;
			}
		}
		public string Text
		{
			get
			{
				return m_text;
			}
			set
			{
				m_text = value;
			}
		}
		public DeclarationPath DeclarationPath
		{
			get
			{
				return m_path;
			}
			set
			{
				m_path = value;
			}
		}
		public EntireContext Context
		{
			get
			{
				return m_context;
			}
			set
			{
				m_context = value;
			}
		}

		private IIncompletesStorage incompletesInfo;
		private TextSpan m_replacePosition;
		private int m_tagType;
		private string m_text;
		private DeclarationPath m_path;
		private EntireContext m_context;
	}
}
