/*
 * Supplies the app's fixed version string, returns it padded or cut to a given number of
 * dot-separated parts, and tells whether one version string comes before another by comparing the
 * parts numerically.
 */
using System;

namespace Core.Utils
{
   public class Application
   {
      public static string GetApplicationVersion()
      {
         string appVersion = "1.1.8.3542";
         return appVersion;
      }

      /// <summary>
      /// With "1.1.8.3542", depth 2 gives "1.1" and depth 6 gives "1.1.8.3542.0.0"; depth 0 or
      /// below still returns "1", because the depth check runs after the first part is added.
      /// </summary>
      public static string GetApplicationVersion( int depth )
      {
         string appVersion = GetApplicationVersion();
         string[] versionComponents = appVersion.Split( '.' );

         int inspectedComponents = 0;
         appVersion = string.Empty;

         for( int versionComponentIndex = 0; versionComponentIndex < versionComponents.Length; ++versionComponentIndex )
         {
            // Puts a dot before every part except the first.
            appVersion += ( versionComponentIndex > 0 ) ? "." : string.Empty;
            appVersion += versionComponents[versionComponentIndex];
            ++inspectedComponents;

            if( inspectedComponents >= depth )
               return appVersion;
         }

         // Runs only when depth exceeds the number of parts and appends ".0" for each missing one.
         for( int missingComponentIndex = inspectedComponents; missingComponentIndex < depth; ++missingComponentIndex )
         {
            appVersion += ".0";
         }

         return appVersion;
      }

      /// <summary>
      /// Returns true if 'version' precedes 'versionToCompare', comparing the 
      /// dot separated numbers from left to right; the first differing number decides.
      /// Example: "PrecedesVersion(1.2.3.4, 1.3.3.4)" will return true since
      /// the second argument is greater in the second position.
      /// </summary>
      /// <param name="version">Version.</param>
      /// <param name="versionToCompare">Version to compare.</param>
      public static bool PrecedesVersion( string version, string versionToCompare )
      {
         // The loop count comes from versionToCompare, so extra parts in version are ignored:
         // "1.2.3" against "1.2" returns false. A part missing from version counts as 0, so "1.2"
         // precedes "1.2.3". A non-numeric part makes Int32.Parse throw.
         string[] versionNumbersSplit = versionToCompare.Split( '.' );

         int numVersionNumbers = versionNumbersSplit.Length;

         string[] sourceVersionNumbers = version.Split( '.' );

         for( int numIndex = 0; numIndex < numVersionNumbers; numIndex++ )
         {
            int intNumToCompare = Int32.Parse( versionNumbersSplit[numIndex] );
            int intSourceNum = numIndex < sourceVersionNumbers.Length ? Int32.Parse( sourceVersionNumbers[numIndex] ) : 0;

            if( intNumToCompare != intSourceNum )
               return ( intNumToCompare > intSourceNum );
         }

         // Reached when every compared part matches, so equal versions return false.
         return false;
      }
   }
}
