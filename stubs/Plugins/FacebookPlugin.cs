// Stand-in for the Facebook Android plug-in (FacebookPlugin): never logged in; a login request is
// counted (LoginRequests) and never succeeds; wall posts are not sent.
public class FacebookPlugin
{
	public static int LoginRequests;

	public void Init(string appId) { }
	public bool isLoggedIn() { return false; }
	public void login() { LoginRequests++; }
	public void postMessageOnWallDialog(string message, string picture, string link, string name, string caption, string description) { }
}
