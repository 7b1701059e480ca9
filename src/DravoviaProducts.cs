/*
 * Maps the Dravovia store items to product id strings for Unity Purchasing, keeping the no-ads id
 * apart from a table of cup ids.
 */
using UnityEngine.Purchasing;

/// <summary>
/// Class containing the Id's of products for the DravoVia project
/// </summary>
public class DravoviaProducts : Products {
	public enum Product {
		NO_ADS,
		CUP_BEGINNER,
		CUP_CIRCULAR,
		CUP_DECAGON,
		CUP_DUODECAGON,
		CUP_HEXAGON,
		CUP_SLIMJIM,
		CUP_STAR,
		NUM
	}

	public const string NO_ADS_CLIENT_ID = "dravovia_no_ads";

	/// <summary>
	/// Eight cup ids; the lookups below index this array directly, so an index outside 0 to 7
	/// throws IndexOutOfRangeException.
	/// </summary>
	private static string[] s_clientID = new string[] {
		"cup_beginner",
		"cup_circular",
		"cup_decagon",
		"cup_duo_decagon",
		"cup_hexagon",
		"cup_regular",
		"cup_slim_jim",
		"cup_star"
	};

	public DravoviaProducts () {
	}

	public override string GetNoAdsProduct () {
		return NO_ADS_CLIENT_ID;
	}

	public static string GetEnumName ( int index ) {
		// An int with no matching member prints as its digits, e.g. 12 yields "12".
		return ( ( DravoviaProducts.Product ) index ).ToString ();
	}

	public static string [] GetNonConsumableProductNames() {
		// Product.NUM is 8, so all eight table entries are copied into a new array the caller can
		// change without touching the table.
		string [] names = new string [ (int) Product.NUM ];

		for ( int i = 0; i < ( int ) Product.NUM ; ++i ) {
			names [ i ] = s_clientID [ i ];
		}

		return names;
	}

	public static string GetProductName ( int index ) {
		return s_clientID [ index ];
	}
}
