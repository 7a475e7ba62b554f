/*
 * Opens a prefilled support email in the device's mail client, adding the device model and
 * operating system to the body.
 */
using UnityEngine;

public class Emailer : MonoBehaviour
{
	[SerializeField]
	private string subject;
	[SerializeField]
	private string body;
	public static Emailer emailer;
	
	public static Emailer Instance(){
		return emailer;
	}
	void Awake(){
		if (emailer == null) {
			emailer = this;
		}
	}
	public void SendEmail(){
		string email = "support@studio.example";
		string subject = MyEscapeURL(this.subject);
		string body = MyEscapeURL(this.body + "\n\nDevice Info:\n" + SystemInfo.deviceModel + "\n" + SystemInfo.operatingSystem);
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	string MyEscapeURL (string url)
	{
		// EscapeURL returns spaces as '+', which mailto does not read as a space, so they become
		// %20.
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
