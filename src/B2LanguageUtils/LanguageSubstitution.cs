/*
 * A pair of strings: the text to replace (what) and its replacement (with).
 */
namespace B2LanguageUtils
{
	public class LanguageSubstitution
	{
		public string what;
		public string with;
		
		public LanguageSubstitution()
		{
		}
		
		public LanguageSubstitution(string pWhat, string pWith)
		{
			this.what = pWhat;
			this.with = pWith;
		}
	}
}
