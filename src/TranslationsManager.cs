using I2.Loc;

public class TranslationsManager
{
	private static TranslationsManager instance;
	private LanguageSource source = new LanguageSource();

	public static TranslationsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TranslationsManager();
			}
			return instance;
		}
	}

	/// <summary>The text of a term, such as "TEXTOS/TEXTO_01", in the current language.</summary>
	public string GetTranslationWithFullId(string id)
	{
		return source.GetTermTranslation(id);
	}
}
