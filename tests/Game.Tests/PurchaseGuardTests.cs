using System;
using Xunit;

namespace Game.Tests
{
	public class PurchaseGuardTests
	{
		// A well-formed public key of no one's: no private key exists for it, so nothing can be signed for it.
		static readonly string StrangerKey = "<RSAKeyValue><Modulus>" + Convert.ToBase64String(Modulus()) + "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		static byte[] Modulus()
		{
			byte[] modulus = new byte[128];
			for (int i = 0; i < modulus.Length; i++)
			{
				modulus[i] = (byte)(i * 37 + 11);
			}
			modulus[0] = 0xC5;
			modulus[127] |= 1;
			return modulus;
		}

		[Fact]
		public void RefusesASignatureThatDoesNotMatchAndAMalformedKey()
		{
			string receipt = "{\"productId\":\"ruby_pack_1\",\"purchaseState\":0}";
			string signature = Convert.ToBase64String(new byte[128]);
			Assert.False(GooglePlayPurchaseGuard.Verify(receipt, signature, StrangerKey));
			Assert.False(GooglePlayPurchaseGuard.Verify(receipt, signature, "<RSAKeyValue><Modulus>not a key"));
		}
	}
}
