/*
 * Parses the inline comma-separated tables into two lookups that are read through a lazily created
 * singleton. One holds index ranges for each decoration category, keyed by row name; the other
 * holds lists of category buttons for each package, keyed by package name. Init must run before
 * Decorations or DecorationTypes are read, because both stay null until it builds them; calling it
 * again replaces them with freshly parsed dictionaries. Rows with too few fields are logged and
 * skipped, while a non-numeric count or a repeated key throws partway through.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One category row holds a first index, an item count, a free count, the row name, and a path that
/// AddDecorationUtilSplit fills in after construction.
/// </summary>
public struct DecorationUtil
{
	public int beginIndex;
	public int totalCount;
	public int freeCount;
	public string typeName;
	public string typePath;

	public DecorationUtil (string type,int begin, int total, int free)
	{
		beginIndex = begin;
		totalCount = total;
		freeCount = free;
		typeName = type;
		typePath = string.Empty;
	}
}

public struct DecorationTypeUtil
{
	public string typeName;
	public string iconName;
	
	public DecorationTypeUtil(string type,string icon)
	{
		typeName = type;
		iconName = icon;
	}
}

public class DecorationConfig : MonoBehaviour
{
	public const string m_packageCommon = "common";
	public const string m_packageCandyApple = "candyapple";
	public const string m_packagePizza = "pizza";
	public const string m_packageCake = "cake";
	public const string m_packageBurger = "burger";
	public const string m_packageCorndog = "corndog";
	public const string m_packageCorndog2 = "corndog2";

	public const string m_candy = "candy";
	public const string m_sprikcle = "sprikcle";

	/// <summary>
	/// Each row reads name,begin,total,free with an optional fifth path field;
	/// "lolipop_module,0,3,2,icon" gives begin 0, total 3, free 2 and typePath "icon". Names become
	/// dictionary keys, so they must be unique.
	/// </summary>
	public string[] m_decorationsStr = new string[]{
		"soda_cup,1,9,5",
		"water_module,1,8,4,mold",

		"icecream_flavor,1,10,5",

		"lolipop_flavor,1,8,4,flavor",
		"lolipop_module,0,3,2,icon",
		"lolipop_sprinkle,1,8,4,sprinkle",
		"lolipop_stick,1,10,5,stick",
		"lolipop_candy,1,9,4,candy",

		"rockcandy_flavor,1,10,5,flavor",
		"rockcandy_stick,1,10,5,stick_icon",

		"gummy_flavor,0,4,2,flavor",
		"gummy_module,1,6,3,module",
		"gummy_candy,0,10,5,candy",

		"candyapple_flavor,0,4,2,flavor",
		"candyapple_module,1,6,3,module",
		"candyapple_stick,1,15,8,stick",
		"candyapple_syrup,1,11,6,flavor",
		"candyapple_chocolate,1,5,3,chocolate",

		"donut_module,0,4,2,module",
		"donut_flavor,1,8,4,flavor",
		"donut_sauce,1,5,3,sauce",
		"donut_jam,1,5,3,jam",
		"donut_gilter,1,8,4,gilter",

		"candy,1,12,6",
		"sprinkle,1,12,6",
		"fruit,1,12,6",
		"stick,1,8,4",
		"coating,1,12,6",
		"syrup,1,12,6",
	};

	/// <summary>
	/// Rows read name,icon; any further fields are ignored.
	/// </summary>
	public string[] m_commonTypeStr = new string[]
	{
		"candy,btn_candy",
		"sprinkle,btn_sprinkle",
	};

	public string[] m_burgerTypeStr = new string[]
	{
		"burger_vegetable,btn_vegetable",
		"burger_cheese,btn_cheese",
	};

	public string[] m_candyAppleTypeStr = new string[]
	{
		"candy,btn_candy",
		"sprinkle,btn_sprinkle",
		"fruit,btn_fruit",
	};

	public string[] m_cakeTypeStr = new string[]
	{
		"candy,btn_candy",
		"sprinkle,btn_sprinkle",
		"fruit,btn_fruit",
	};

	public string[] m_cornDogTypeStr = new string[]
	{
		"corndog_candy,btn_candy",
		"corndog_sprinkle2,btn_sprinkle",
		
	};

	public string[] m_cornDogTypeStr2 = new string[]
	{
		"corndog_side,btn_sidedish",
		"corndog_sauce,btn_sauce",
	};

	public string[] m_pizzaTypeStr = new string[]
	{
		"pizza_fruit,btn_fruit",
		"pizza_vegetable,btn_vegetable",
		"pizza_meat,btn_meat",
	};

	
	private Dictionary<string, DecorationUtil> m_decorations;

	public Dictionary<string, DecorationUtil> Decorations {
		get {
			return m_decorations;
		}
	}

	private Dictionary<string, List<DecorationTypeUtil>> m_decorationTypes;

	public Dictionary<string, List<DecorationTypeUtil>> DecorationTypes {
		get {
			return m_decorationTypes;
		}
	}

	private static DecorationConfig m_instance;

	/// <summary>
	/// Creates a persistent GameObject when no instance exists; AddComponent runs Awake before
	/// returning, so m_instance is set and later reads get the same object. Init is not called
	/// here.
	/// </summary>
	public static DecorationConfig Instance
	{
		get{
			if(m_instance == null)
			{
				GameObject obj = new GameObject("[DecorationConfig]");
				return obj.AddComponent<DecorationConfig>();
			}
			return m_instance;
		}
	}
	
	/// <summary>
	/// A second copy destroys its own GameObject and leaves m_instance on the first.
	/// </summary>
	void Awake()
	{
		if (m_instance != null) {
			Destroy(gameObject);
			return;
		}
		m_instance = this;
		DontDestroyOnLoad (gameObject);
	}
	
	public void Init()
	{

		m_decorationTypes = new Dictionary<string, List<DecorationTypeUtil>> ();
		m_decorations = new Dictionary<string, DecorationUtil> ();

		// Each package key must be distinct, or Dictionary.Add throws.
		AddDecorationTypeUtilSplit (m_packageCommon, m_commonTypeStr, ref m_decorationTypes);
		
		AddDecorationTypeUtilSplit (m_packageCandyApple, m_candyAppleTypeStr, ref m_decorationTypes);
		
		AddDecorationTypeUtilSplit (m_packageCake, m_cakeTypeStr, ref m_decorationTypes);
		
		AddDecorationTypeUtilSplit (m_packagePizza, m_pizzaTypeStr, ref m_decorationTypes);
		
		AddDecorationTypeUtilSplit (m_packageCorndog, m_cornDogTypeStr, ref m_decorationTypes);

		AddDecorationTypeUtilSplit (m_packageCorndog2, m_cornDogTypeStr2, ref m_decorationTypes);
		
		AddDecorationTypeUtilSplit (m_packageBurger, m_burgerTypeStr, ref m_decorationTypes);
		
		AddDecorationUtilSplit (m_decorationsStr,ref m_decorations);
	}

	private void AddDecorationUtilSplit(string[] strArray,ref Dictionary<string,DecorationUtil> dic)
	{
		foreach (var str in strArray) {
			string[] dataStr = str.Split(',');
			if(dataStr.Length<4)
			{
				Debug.Log("=====DecorationConfig.GetDecorationUtilSplit  Error :size ");
				continue;
			}
			DecorationUtil dt = new DecorationUtil(dataStr[0],int.Parse(dataStr[1]),int.Parse(dataStr[2]),int.Parse(dataStr[3]));
			// Four fields means no path was given, so the name doubles as the path, as with
			// "soda_cup,1,9,5"; with five or more fields, only the fifth is used.
			if(dataStr.Length==4)
			{
				dt.typePath = dt.typeName;
			}else{
				dt.typePath = dataStr[4];
			}
			
			// DecorationUtil is a struct, so the dictionary stores a copy taken after typePath was
			// set.
			dic.Add(dataStr[0],dt);
		}
	}

	private void AddDecorationTypeUtilSplit(string key,string[] strArray,ref Dictionary<string,List<DecorationTypeUtil>> dic)
	{
		List<DecorationTypeUtil> dtlist = new List<DecorationTypeUtil>();
		
		foreach (var str in strArray) {
			string[] dataStr = str.Split(',');
			if(dataStr.Length<2)
			{
				Debug.Log("=====DecorationConfig.AddDecorationTypeUtilSplit  Error :size ");
				continue;
			}
			DecorationTypeUtil dt = new DecorationTypeUtil(dataStr[0],dataStr[1]);
			dtlist.Add(dt);
		}
		// The package is stored even when every row was skipped, which gives it an empty list.
		dic.Add(key, dtlist);
	}

}
