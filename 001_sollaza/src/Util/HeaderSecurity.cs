/*
 * Builds an MD5 hex token from a password, a passphrase held on the running App and the current
 * UTC time down to the hour, so the token changes every hour. The two public methods differ only
 * in which App passphrase they pass to the shared hashing path.
 */
using System;
using System.Net.Http;
using System.Text;

namespace sollaza.Util
{
    public class HeaderSecurity
    {

        public HeaderSecurity ()
        {
            
        }

		private string ByteArrayToHex(byte[] hash) {
			var sb = new StringBuilder(hash.Length * 2);
			foreach (byte c in hash) {
				// Writes each byte as two lowercase hex digits, so a 16-byte MD5 digest becomes 32
				// characters.
				sb.AppendFormat("{0:x2}", c);
			}
			return sb.ToString();
		}


		private string generateMd5(string pwd, string passPhrase) {

			DateTime dt = DateTime.UtcNow;
			string hour = dt.Hour.ToString();
			string year = dt.Year.ToString();
			string month = dt.Month.ToString();
			if (month.Length == 1) month = "0" + month;
			string day = dt.Day.ToString();
			if (day.Length == 1) day = "0" + day;

			if (hour.Length == 1) hour = "0" + hour;
			// Single-digit parts are zero-padded so the time suffix has a fixed width: month 3 and
			// hour 9 become "03" and "09".
			string challengeWord = pwd + passPhrase + year + month + day + hour;

			byte[] data = System.Text.Encoding.UTF8.GetBytes(challengeWord);

			var hasher = PCLCrypto.WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(PCLCrypto.HashAlgorithm.Md5);
			byte[] hashedMessage = hasher.HashData (data);
			string result = ByteArrayToHex (hashedMessage);

			return result;


		}

		public string generateHeaderForCnx(string pwd) {

			App app = App.Current as App;
			string md5 = generateMd5(pwd, app.passphraseConnexion);
			return  md5;
		}

		public string generateHeaderForApi(string pwd) {

			App app = App.Current as App;
			string md5 = generateMd5(pwd, app.passphraseApi);
			return  md5;
		}
			
    }
}
