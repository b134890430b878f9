using UnityEngine;


// 프로덕트ID 해당 프로덕트 ID는 구글 인앱 어드민에서 상품 생성시 가지게 되는 ID 값
// 개발자 페이로드 ? 유저 식별 ID 값 또는 구매 요청을 할때의 구매 아이템의 쿠폰값을 가질수 있다.
// consume(itempSku) : 콘스텀 처리

public class IABGoogle : MonoBehaviour
{
    /// <summary>
    /// These hold the item id and payload of the most recent purchase request.
    /// </summary>
    private static string dPayload;
	
	private static string pId = null;

	public static bool toPurchase = false;

    void Awake()
    {
        Debug.Log( "IABGoogle Awake" );
        init();
    }

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
    }


    public static void init()
    {
        // before doing anything, Android users must call this with their last public key from the Android developer portal
        string pKey = "your public key from the Android developer portal here";
        pKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        // The inventory is queried right after init so that purchases left unfinished are found at
        // startup.
        GoogleIAB.init( pKey );
		// 초기화 한후 구매 내역 가져온다.
        requestRemainPurchase();
    }

	public static void purchase( string itemId, string developerPayload )
	{
		pId = itemId;
		dPayload = developerPayload;
		Debug.Log ( "IABGoogle purchase :" + itemId + "," + developerPayload );
		purchaseReal( true );
	}

    public static void purchaseReal( bool bNext )
    {
		toPurchase = bNext;
		if( bNext ) GoogleIAB.purchaseProduct( pId, dPayload );
    }

    /// <summary>
    /// Does nothing while Popup_Cash.dic is null. Otherwise it queries the six product ids stored
    /// under keys 900000 to 900005.
    /// </summary>
    public static void requestRemainPurchase()
    {
        if( Popup_Cash.dic == null ) 
        {
            return;
        }


        string[] skus = new string[]{
            Popup_Cash.dic[ 900000 ],
            Popup_Cash.dic[ 900001 ],
            Popup_Cash.dic[ 900002 ],
            Popup_Cash.dic[ 900003 ],
            Popup_Cash.dic[ 900004 ] , 
            Popup_Cash.dic[ 900005 ] , 
        };
  
       GoogleIAB.queryInventory( skus);
    }
	   
	/// <summary>
	/// A non-null result is used as the key for fetching the saved JSON, which is then reported
	/// again.
	/// </summary>
	public static void checkBill( )
    {
		string txt = Popup_Cash.isSavedBillCheck();
		if ( txt != null )
		{
			Popup_Cash.InAppResult( Popup_Cash.getSavedBillJson( txt ) );
		}
	}
	

	public static void consumeProduct( string pname )
	{
		Debug.Log( "consumeProduct: start" );

	    if( pname != null ) 
	    {
			Debug.Log( "consumeProduct:"+pname  );
			GoogleIAB.consumeProduct( pname );
	    }
	    else
	    {
	        Debug.Log( "consumeProduct:Popup_Cash null" );
	    }
	}

	/// <summary>
	/// Wraps a name in double quotes without escaping, for example Result becomes "Result".
	/// </summary>
	public static string jf( string fieldName)
	{
		return "\""+ fieldName + "\"";
	}


}
