/// <summary>
/// A social network page: its web address, and the app that opens it once the app is installed.
/// </summary>
public class SocialNetworkInfo
{
	private string webUrl;
	private string appUrl;
	private bool packageInstalled = false;

	public string PackageId { get; private set; }
	public string PackageName { get; private set; }

	public SocialNetworkInfo(string webUrl, string packageId, string packageName, string appUrl)
	{
		this.webUrl = webUrl;
		this.appUrl = appUrl;
		PackageId = packageId;
		PackageName = packageName;
	}

	public string Url
	{
		get { return packageInstalled ? appUrl : webUrl; }
	}

	public void PackageIsInstalled()
	{
		packageInstalled = true;
	}
}
