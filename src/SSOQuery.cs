/*
 * Sends a login request to a SOAP service through the SoapObject on the same GameObject, and keeps
 * one persistent instance across scene loads. Start fetches the SoapObject and blanks its
 * settings, so login only works after Start has run. login fills in the service settings and
 * builds a request tree of named fields. The password is encrypted with a key cut from the hashed
 * partner password. A signature hash covers the username, encrypted password, site ID, language
 * code and partner password. The reply goes into the result tree passed in.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;

[RequireComponent(typeof(SoapObject))]
public class SSOQuery : MonoBehaviour
{
	public enum Language
	{
		English = 0,
		Malay,
		Chinese,
		Tamil
	}
	
	public static SSOQuery Instance { get; private set; }
	
	private SoapObject mSoap;
	
	public Language mLanguage;
	
	private string[] mLanguageTable = new string[4]{ "ENG", "MAY", "CHI", "TAM"};
	
	public string mServerURL = "https://logindev.sso.example/rl3/sso";
	public string mDevPartnerID = "YOUR_PARTNER_ID";
	public string mDevPartnerPwd = "YOUR_PARTNER_PASSWORD";
	public string mSiteID = string.Empty;
	
	void OnEnable()
	{
		// A later copy destroys its own GameObject, so the first instance stays the only one.
		if(Instance && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		mSoap = GetComponent<SoapObject>();
		
		mSoap.SoapUrl = string.Empty;
		mSoap.Details = string.Empty;
		mSoap.Service = string.Empty;
		mSoap.ServiceNS = string.Empty;
		mSoap.ActionHeader = string.Empty;

		return;
	}
	
	public void login(string username, string password, SimpleTree<DictionaryEntry> result)
	{
		// Only the "id" language setting selects Malay; every other value falls back to English.
		if(LanguageManager.Instance.language == "id")
		{
			mLanguage = Language.Malay;
		}
		else
		{
			mLanguage = Language.English;
		}
		
		string devPwdEnc = StringUtils.toSHA256_Base64(mDevPartnerPwd);
		// The key is the first eight characters of the Base64 hash, the eight bytes a DES key
		// needs.
		string enckey = devPwdEnc.Substring(0,8);
		byte[] enciv = new byte[8];
		string enPass = StringUtils.toDESEncrypt_Base64(password, enckey, enciv, CipherMode.ECB);
		
		// The enum values 0 to 3 index this table, so the enum order and the table order must
		// match.
		string lang = mLanguageTable[(int)mLanguage];
		string sig = StringUtils.toSHA256_Base64(username+enPass+mSiteID+lang+mDevPartnerPwd);
		
		mSoap.SoapUrl = mServerURL+"/Login.svc";
		mSoap.Details = "//s:Body";
		mSoap.Service = "Login5";
		mSoap.ServiceNS =  "http://sso.example/RL3/sso";
		mSoap.ActionHeader = "http://sso.example/RL3/sso/ILoginService/Login5";

		// The root entry has an empty key and a null value; its children become the request's
		// named fields.
		SimpleTree<DictionaryEntry> d = new SimpleTree<DictionaryEntry>(new DictionaryEntry(string.Empty, null));
		d.Children.Add(new DictionaryEntry("PartnerID", mDevPartnerID));
		d.Children.Add(new DictionaryEntry("Username", username));
		d.Children.Add(new DictionaryEntry("Password", enPass));
		d.Children.Add(new DictionaryEntry("SiteID", mSiteID));
		d.Children.Add(new DictionaryEntry("Language", lang));
		d.Children.Add(new DictionaryEntry("Sig", sig));
		
		mSoap.RequestAsync(d, ref result, 10.0f);
	}
}
