using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Amf;

/// <summary>
/// Calls the game's server: posts the encoded request with the headers to url and hands the
/// decoded answer to the request's successHandler, or the error to its failHandler.
/// </summary>
public class RemoteManager : MonoBehaviour {
	public string url;
	
	Dictionary<string, string> _headers = new Dictionary<string, string>();
	
	public void AddHeader(string header_name, string value) {
		_headers[header_name] = value;
	}
	
	public void Call(AMFRequest request) {
		StartCoroutine(Send(request));
	}
	
	IEnumerator Send(AMFRequest request) {
		WWW www = new WWW(url, request.Encode(), _headers);
		yield return www;
		if(www.error != null) {
			Debug.LogWarning("[RemoteManager] " + request.service + "." + request.method + ": " + www.error);
			if(request.failHandler != null) {
				request.failHandler(www.error);
			}
		} else if(request.successHandler != null) {
			request.successHandler(AMFResponse.Decode(www.bytes));
		}
	}
}
