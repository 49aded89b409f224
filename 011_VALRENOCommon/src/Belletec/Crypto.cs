using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VALRENO.Common.Belletec
{
    /// <summary>
    /// RSA wrapper that does OAEP block encryption and SHA1 signatures over UTF-32 text. The
    /// default constructor loads a public key only, so Decrypt and GetSignature throw with it.
    /// </summary>
    public class Crypto
    {

       private const string  xmlKeyPub = "<RSAKeyValue><Modulus>r3r1Tl/fwnHgHe6H0wFoRG0XlVK0WEuS0xPmPDTndQXK9KiP9Mmz72cUt4v17Q4DIy0vPhB6uGIr1j4AG7HMcyGxOMCgQEAI+a5dzNR4taivQGujYxe/uKwbHVN0RASa1Ir7f8MQd4L+jI0yfThMJszrPF6OWdtDix1lx5PGx3k=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
    
       private RSACryptoServiceProvider rsaCSP;
                /// <summary>
                /// Both block-size calculations derive from this value, so it must match the loaded
                /// key's modulus size.
                /// </summary>
                public int keysize = 1024;

        public Crypto()
		{
            rsaCSP = new RSACryptoServiceProvider(keysize);
            rsaCSP.FromXmlString(xmlKeyPub);
		}

        public Crypto(string KeyXml)
        {
            rsaCSP = new RSACryptoServiceProvider(keysize);
            rsaCSP.FromXmlString(KeyXml);
        }



        /// <summary>
        ///     Encrypts a cleartext string to cipher-text.
        /// </summary>
        /// <param name="inputString">Cleartext string.</param>
        /// <returns>Base64 encoded string containing the cipher-text.</returns>
        /// <remarks>
        ///     The encrypted message will be split into blocks to cope with the RSA size limit.  This is Base64 encoded as it's 
        ///     returned, however if writing it out to a binary stream or file it can be converted back to a byte array
        ///     using Convert.FromBase64String.
        ///     Note: the UTF32 encoding is used to allow encryption of Unicode characters (though the RSA encryption itself doesn't take a coding method)
        /// </remarks>
        public string Encrypt(string inputString)
        {

            //Get bytes of input string and calculate block sizes
            Byte[] inputBytes = Encoding.UTF32.GetBytes(inputString);
            // With 1024 bits this is 128 - 42 = 86 plaintext bytes per block. UTF-32 takes 4 bytes
            // per char, so 50 chars (200 bytes) give blocks of 86, 86 and 28.
            int blockSize = (this.keysize / 8) -42; // 42 bytes offset for an RSA operation with default padding
            int fullLength = inputBytes.Length;
            int numBlocks = fullLength / blockSize;

            StringBuilder encrytpedMessage = new StringBuilder();

            //Split into blocks and encrypt
            for (int i = 0; i <= numBlocks; i++)
            {
                // The loop runs numBlocks + 1 times. When the input is empty or an exact multiple
                // of 86 bytes, the last block is empty and is still encrypted.
                Byte[] bBlock = new byte[((fullLength - (blockSize*i)) > blockSize) ? blockSize : fullLength - (blockSize * i)];
                Buffer.BlockCopy(inputBytes, (blockSize * i), bBlock, 0, bBlock.Length);
                Byte[] encryptedBytes = this.rsaCSP.Encrypt(bBlock, true);   //Default RSA Cryptoservice Provided uses OAEP padding for encryption
                // Decrypt reverses each block back before decrypting, so both sides must keep this
                // step.
                Array.Reverse(encryptedBytes);  //Swaps so that it is compatible with other language RSA cryptosystems
                
                // Each 128-byte ciphertext becomes exactly 172 Base64 chars, which is the fixed
                // width Decrypt slices by.
                encrytpedMessage.Append(Convert.ToBase64String(encryptedBytes));

            }

            return encrytpedMessage.ToString();
            
        }

        public string Decrypt(string inputString)
        {
            if (this.rsaCSP.PublicOnly)
            {
                throw new CryptographicException("Private key required for decryption");
            }

            //Get Block Sizes (Note: This presumes that blocksize / 8 divides by 3 (6bits per byte from Base64 conversion)
            int base64BlockSize = ((this.keysize / 8) % 3 != 0) ? (((this.keysize / 8) / 3) * 4) + 4 : ((this.keysize / 8) / 3) * 4;
            // 128 % 3 = 2, so base64BlockSize = 42 * 4 + 4 = 172. Any characters after the last
            // full 172 are ignored.
            int iterations =  inputString.Length / base64BlockSize;			

            List<byte> byteresult = new List<byte>(); //Will hold the decrypted block
           
            for (int i = 0; i < iterations; i ++) {

               
                Byte[] encryptedBytes = Convert.FromBase64String(inputString.Substring(base64BlockSize * i,base64BlockSize) );

                Array.Reverse(encryptedBytes);
                
                byteresult.AddRange(rsaCSP.Decrypt(encryptedBytes, true));

            }
            //Convert the decrypted array of bytes back to a string
            return Encoding.UTF32.GetString(byteresult.ToArray());

        }


        public string GetSignature(string inputString)
        {
            if (rsaCSP.PublicOnly)
            {
                throw new CryptographicException("Private key required for signing");
            }
            return Convert.ToBase64String(rsaCSP.SignData(Encoding.UTF32.GetBytes(inputString), new SHA1CryptoServiceProvider()));
        }




        public bool VerifySignature(string inputString, string signature)
        {
            try
            {
                // Any failure, including malformed Base64, is reported as an invalid signature
                // rather than thrown.
                return rsaCSP.VerifyData(Encoding.UTF32.GetBytes(inputString), new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature));
            }
            catch
            {
                return false;
            }
        }
    }
}
