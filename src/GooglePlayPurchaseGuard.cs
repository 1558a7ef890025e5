/*
 * Checks a purchase JSON string against a base64 RSA signature with an XML public key, returning
 * false rather than throwing on any failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

public class GooglePlayPurchaseGuard : MonoBehaviour {
	public static bool Verify(string purchaseJson,string base64Signature, string xmlPublicKey){

		using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
			
			try {
				rsa.FromXmlString(xmlPublicKey);
				var signature = Convert.FromBase64String(base64Signature);
				var sha = new SHA1Managed();
				var purchaseByte = Encoding.UTF8.GetBytes(purchaseJson);
				// Hashes the UTF-8 JSON bytes with SHA-1, so the JSON must match the signed text
				// byte for byte.
				return rsa.VerifyData(purchaseByte, sha, signature);
			}
			catch (Exception e) {
				// Malformed key XML or base64 ends up here and yields false.
				Debug.Log(e);
			}
			return false;
		}
	}
}
