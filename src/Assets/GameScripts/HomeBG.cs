/*
 * Scrolls a tiled background and fades its sprite tint. Start builds a 7×5 grid of prefab tiles
 * under a new Root child centred on this object. FixedUpdate moves Root diagonally each step and
 * shifts it back by one tile, so the grid seems endless. SetColor starts a 2-second timer over
 * which the sprite color eases toward the new color.
 */
using UnityEngine;

public class HomeBG : MonoBehaviour
{
	private const int BG_NUM_X = 7;		// BG数X
	private const int BG_NUM_Y = 5;		// BG数Y
	private const float BG_SIZE = 4.0f;	// BGサイズ

	public GameObject prefBG;

	[SerializeField]
	private SpriteRenderer m_Sprite;	// スプライト

	private	Vector3		m_Vel;			// 移動方向
	private Color		m_Color;		// 色
	private	CommonTimer	m_Timer;		// 汎用タイマー

	private GameObject	m_Root;			// 親

	//------------------------------------------------------------
	// OverRide : MonoBehaviour
	//------------------------------------------------------------

	// Use this for initialization
	void Awake()
	{
		// Defaults are set in Awake so that SetColor, which starts this timer, works even if
		// called before Start.
		m_Timer = new CommonTimer();
		m_Vel = new Vector3( -0.01f, 0.01f );
		m_Color = Color.white;
	}

	// Use this for initialization
	void Start ()
	{
		// 親作成
		m_Root = new GameObject( "Root" );
		m_Root.transform.SetParent( transform );
		m_Root.transform.localPosition = Vector3.zero;

		// ここを中心に置く
		int posY = Mathf.FloorToInt( BG_NUM_Y/2 );
		int posX = Mathf.FloorToInt( BG_NUM_X/2 );

		// 背景生成
		for( int Y = 0; Y < BG_NUM_Y; Y++ ){
			for( int X = 0; X < BG_NUM_X; X++ ){
				// 座標
				float _y = ( Y - posY )*BG_SIZE;
				float _x = ( X - posX )*BG_SIZE;

				// インスタンス生成
				GameObject bg = Util.Instantiate( prefBG, m_Root.transform, false );
				bg.transform.localPosition = new Vector3( _x, _y );
			}
		}
	}

	// 固定フレーム更新
	void FixedUpdate()
	{
		// 座標更新
		UpdatePosition();

		// 色更新
		UpdateColor();
	}

	//------------------------------------------------------------
	// Function : workFunc
	//------------------------------------------------------------

	// 座標更新
	void UpdatePosition()
	{
		// 座標
		Vector3 pos = m_Root.transform.localPosition;
				// Each fixed step moves Root by (-0.01, +0.01).
				pos += m_Vel;

		// 折り返し
		if( pos.x <= -BG_SIZE ){
			pos.x += +BG_SIZE;
			pos.y -= +BG_SIZE;
		}

		// 座標反映
		m_Root.transform.localPosition = pos;
	}

	// 色更新
	void UpdateColor()
	{
		// 更新
		m_Timer.FixedUpdate();
		float _rate = m_Timer.GetNrmSec();
			  // Cubing the timer's normalized progress starts the fade slowly, e.g. 0.5 becomes
			  // 0.125. Lerping from the current color each step makes the change build on itself
			  // until the rate reaches 1.
			  _rate = _rate*_rate*_rate;

		//色変更
		m_Sprite.color = Color.Lerp( m_Sprite.color, m_Color, _rate );
	}

	//------------------------------------------------------------
	// Function : Accessor
	//------------------------------------------------------------

	// 色更新
	public void SetColor( Color col )
	{
		// 色セット
		m_Color = col;

		//色変更
		m_Timer.Init( 2.0f );
	}
}
