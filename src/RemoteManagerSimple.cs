/*
 * Requests url in a coroutine on each Call, posting form when set, then passes the error text or
 * response body to the matching event.
 */
using UnityEngine;
using System.Collections;

public class RemoteManagerSimple : MonoBehaviour {
	public delegate void SendResponse (string response);
	public string url;
	public WWWForm form;

	public event SendResponse SuccessHandler;
	public event SendResponse FailHandler;

	public void Call () {
		StartCoroutine (GetResponse ());
	}

	private IEnumerator GetResponse () {
		WWW res;

		// A null form sends a GET; otherwise the form is sent as a POST.
		if (form == null)
			res = new WWW (url);
		else
			res = new WWW (url, form);

		yield return res;

		// Either event may have no subscriber.
		if (res.error != null)
			FailHandler?.Invoke (res.error);
		else
			SuccessHandler?.Invoke (res.text);
	}
}
