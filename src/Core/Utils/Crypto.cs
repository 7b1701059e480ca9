/*
 * Signs request data with HMAC-SHA256 and returns the 32-byte tag as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
   /// <summary>
   /// A utility class for implementing commonly used cryptographic methodologies. This class is added to leverage the 
   /// hashing wherever required without having to create an object of a crypto class.
   /// </summary>
   public class Crypto
   {
      /// <summary>
      /// Both strings are turned into bytes with ASCII encoding, which replaces any non-ASCII
      /// character with '?'.
      /// </summary>
      public static string GetHMAC( string authCreationKey, string requestData )
      {
         // Setup the key used for hashing the auth code.
         HMACSHA256 HMAC256 = new HMACSHA256( Encoding.ASCII.GetBytes( authCreationKey ) );

         // Hash using HMAC-SHA256 and convert to Base64String
         string hashedAuthCode = Convert.ToBase64String( HMAC256.ComputeHash( Encoding.ASCII.GetBytes( requestData ) ) );

         // A 32-byte tag always gives a 44-character Base64 string.
         return hashedAuthCode;
      }
   }
}
