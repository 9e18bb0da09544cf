/*
 * Shows a single preview unit, player or enemy, built from master data at a viewport position, and
 * toggles a hit reaction when it is tapped. Each Create call destroys the previous model,
 * initializes a new StageUnitMover and runs SetupModel, which sizes the tap area, places the model
 * and attaches a disabled dummy collider on the opposing side's damage layer. Update hides the
 * model while a hold detail popup or notice window is open, and LateUpdate returns it to its base
 * position when it has drifted past it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HomeUIUnitModel : MonoBehaviour
{
	public GameObject prefUnitMover;
	public GameObject prefDummyColl;

	[SerializeField]
	private Camera	m_Camera;

	//----------------------------------------
	private Collider2D		m_DummyColl;
	private StageUnitMover	m_Model;
	private Vector3	m_BasePos;
	
	private int m_MotionIdx;

	//========================================

	public void CreateModelPlayer(int id, Vector3 viewportPos)
	{
		Util.SafeDestroyGameObject(m_Model);

		m_Model			= Util.Instantiate(prefUnitMover).GetComponent<StageUnitMover>();
		PlayerUnitMast mastData = MasterDBManager.GetPlayerUnitMast(id);
		m_Model.InitPlayer(mastData, 1, 0);

		SetupModel(viewportPos, true);
	}

	public void CreateModelEnemy(int id, Vector3 viewportPos)
	{
		Util.SafeDestroyGameObject(m_Model);

		m_Model			= Util.Instantiate(prefUnitMover).GetComponent<StageUnitMover>();
		EnemyUnitMast mastData = MasterDBManager.GetEnemyUnitMast(id);
		m_Model.InitEnemy(mastData);
		
		SetupModel(viewportPos, false);
	}

	public void DeleteModel()
	{
		Util.SafeDestroyGameObject(m_Model);
	}

	private void SetupModel(Vector3 viewportPos, bool isPlayer)
	{
		CalcBounds();
		m_BasePos = ViewportToWorld(viewportPos);
		m_Model.transform.position = m_BasePos;
		
		var damageCollObj = Util.Instantiate(prefDummyColl, m_Model.transform, false);
		damageCollObj.GetComponent<StageUnitStatus>().type = (isPlayer) ? StageUnitStatus.Type.Player : StageUnitStatus.Type.Enemy;
		m_DummyColl = damageCollObj.GetComponent<Collider2D>();
		m_DummyColl.transform.position = m_BasePos;
		m_DummyColl.gameObject.layer = LayerMask.NameToLayer((isPlayer) ? "EnemyDamage" : "PlayerDamage");
		// The dummy starts disabled; UpdateMotion switches it on and off as the model is tapped.
		m_DummyColl.enabled = false;
	}

	private Vector3 ViewportToWorld(Vector3 pos)
	{
		Vector3 wPos = m_Camera.ViewportToWorldPoint(pos);
		// Depth is fixed at 10 whatever z the viewport position carried.
		wPos.z = 10;
		return wPos;
	}

	private void CalcBounds()
	{
		Bounds bounds = new Bounds();
		Renderer[] renderers = m_Model.GetComponentsInChildren<Renderer>();
		for (int i = 0, imax = renderers.Length; i < imax; i++)
		{
			bounds.Encapsulate(renderers[i].bounds);
		}
		
		BoxCollider2D attackColl = m_Model.GetAttackCollision();
		BoxCollider2D damageColl = m_Model.GetDamageCollision();
		// The attack collider becomes the tap target used by UpdateMotion, centred on the merged
		// bounds of all child renderers and twice their width and height, while the damage
		// collider is switched off.
		attackColl.offset = bounds.center;
		attackColl.size   = new Vector2(bounds.size.x, bounds.size.y) * 2;
		damageColl.enabled = false;
	}

	void Update()
	{
		if (m_Model == null)
		{
			return;
		}

		UpdateMotion();
		
		bool isOpenDetailMessage = CommonUIManager.IsOpenHoldDetailMessage() ||
								   CommonUIManager.IsOpenNoticeWindow();

		m_Model.gameObject.SetActive(!isOpenDetailMessage);
	}

	void LateUpdate()
	{
		if (m_Model == null)
		{
			return;
		}

		// 場所がずれた時のために再設定しておく
		int direction = m_Model.GetDirection();
		float diff = m_BasePos.x - m_Model.transform.position.x;	// Playerは逆
		// Snaps back when the model has moved past its base along its direction; e.g. base x 0 and
		// model x 1 give diff -1, so with direction 1 the product is negative and it resets, while
		// with direction -1 it stays.
		if ((diff * direction) < 0.0f)
		{
			m_Model.transform.position = m_BasePos;
		}
	}
	
	private void UpdateMotion()
	{
		if (!GameInput.GetTouchDown())
		{
			return;
		}
		Vector3 touchPos = GameInput.GetTouchWorldPosition(m_Camera, -m_Camera.transform.position.z);
		Collider2D[] hits = Physics2D.OverlapPointAll(new Vector2(touchPos.x, touchPos.y));
		int hitcnt = hits.Length;
		bool isHit = false;
		// Only a touch whose point overlaps the model's attack collider counts as a tap on the
		// model.
		for (int i = 0; i < hitcnt; i++)
		{
			if (hits[i] == m_Model.GetAttackCollision())
			{
				isHit = true;
				break;
			}
		}

		if (!isHit)
		{
			return;
		}
		
		// 予約モーション
		m_MotionIdx = (m_MotionIdx + 1) % 2;
		// Each tap flips the index between 1 and 0: 1 enables the dummy collider, and 0 disables
		// it and calls AddDamage with 0.
		switch (m_MotionIdx)
		{
		case 0:		// 基底
			m_DummyColl.enabled = false;
			m_Model.GetUnitStatus().AddDamage(0, true);
			break;
		case 1:		// 被ダメ
			m_DummyColl.enabled = true;
			break;
		}
	}

	void OnDestroy()
	{
		Util.SafeDestroyGameObject(m_Model);
	}
}
