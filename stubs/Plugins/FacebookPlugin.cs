// Stand-in for the Facebook Android plug-in (FacebookPlugin): never logged in; a login request is
// counted (LoginRequests) and never succeeds; wall posts are recorded and not sent.
using System.Collections.Generic;

public class FacebookPlugin
{
	public static int LoginRequests;
	public static readonly List<string> Posts = new List<string>();
	public string appId = "";

	public void Init(string appId) { this.appId = appId; }
	public bool isLoggedIn() { return false; }
	public void login() { LoginRequests++; }
	public void postMessageOnWallDialog(string message, string picture, string link, string name, string caption, string description)
	{
		Posts.Add(description);
	}
}
