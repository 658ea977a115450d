/*
 * Checks two encoding helpers: Base32 output must use only its own ValidChars and decode back to
 * the input, and VCBinary must turn data into shares three times its length that differ from the
 * data at the start yet join back to it.
 */
using System;
using System.Linq;
using System.Text;
using In.Co.Lanleria.PelneTra;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class CoreTests
	{
		[Fact]
		public void Base32RoundTripUsesItsOwnAlphabet()
		{
			var data = Encoding.UTF8.GetBytes("TorbeNix key 42");
			var text = Base32.ToBase32String(data);
			Assert.All(text, c => Assert.Contains(c, Base32.ValidChars));
			Assert.Equal(data, Base32.FromBase32String(text));
		}

		[Fact]
		public void VisualCryptographySharesJoinBackToTheData()
		{
			var data = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
			VCBinary._seed = 0x5a;
			var shares = VCBinary.Encrypt(data, 3);
			Assert.Equal(data.Length * 3, shares.Length);
			Assert.NotEqual(data, shares.Take(data.Length).ToArray());
			Assert.Equal(data, VCBinary.Decrypt(shares, 3));
		}
	}
}
