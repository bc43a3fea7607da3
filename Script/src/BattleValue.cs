/*
 * Floating battle numbers with one object pool per value type. BattleValue<T> keeps a prefab, a
 * list of live instances and a queue of returned ones; GetValue reuses a queued instance or
 * creates one under the shared parent. SetValue turns the number into a string and reveals the
 * digits centred on zero. It then plays a scale tween and the numbers animation, and Recycling
 * hides everything and queues the instance for reuse. The static Clear destroys the positioners
 * and every listed type's instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleValue<T> : BattleValueParent where T : BattleValueParent
{
	/// <summary>
	/// Static fields of a generic class exist once per T, so each value type has its own prefab,
	/// live list and queue.
	/// </summary>
	protected static GameObject ms_Prefab;

    //풀최적화를 위한 객체들.
    protected static List<T> ms_UsingBattleValues = new List<T> ();
    protected static Queue<T> ms_BattleValuesPool = new Queue<T> ();
	
    public static T GetValue ()
	{
		T value = null;
		// Only a newly created instance is added to the live list here.
		if(ms_BattleValuesPool.Count == 0)
		{
			GameObject go = NGUITools.AddChild(BattleValueParent.Parent, ms_Prefab);
            if(go )
            {
                value = go.GetComponent<T>();
                ms_UsingBattleValues.Add(value);
            }
		}
		else
		{
			value = ms_BattleValuesPool.Dequeue ();
			value.gameObject.SetActive (true); 
		}
		return value;	
	}
    
	void OnDestroy()
	{
		// Destroying any one instance empties the whole return queue of its type.
		if(0 != ms_BattleValuesPool.Count)
		{
			ms_BattleValuesPool.Clear();
		}
		if(ms_UsingBattleValues.Contains ( this as T ))
		{
			ms_UsingBattleValues.Remove ( this as T);
		}
	}
	
	protected override void Recycling()
	{
		// The base first resets and hides the object; only then is it queued for reuse.
		base.Recycling ();
		
		if(ms_UsingBattleValues.Contains ( this as T ))
		{
			ms_UsingBattleValues.Remove ( this as T);
		}
		ms_BattleValuesPool.Enqueue ( this as T);
		
	}
	
	public static void Clear()
	{
		// Unity's Destroy takes effect at the end of the frame, so OnDestroy does not change these
		// lists while this loop runs.
		foreach(T uv in ms_UsingBattleValues)
		{
			Destroy(uv.gameObject);
		}

		//각각 반납되어야한다.
		ms_UsingBattleValues.Clear();

		foreach(T uv in ms_BattleValuesPool)
		{
			Destroy(uv.gameObject);
		}
		
		ms_BattleValuesPool.Clear();
	}
}


public class BattleValueParent : MonoBehaviour
{
	static protected GameObject ms_Parent;
	public static GameObject Parent
	{
		get
		{
			if ( ms_Parent == null )
			{
				ms_Parent = CreateParent();
			}

			return ms_Parent;
		}
	}
	
	public static void Show(bool isShow)
	{
		Parent.SetActive (isShow);
	}
	
	/// <summary>
	/// Container for the digit objects; its Animation plays the exit, and its UIWidget alpha is
	/// reset on recycle.
	/// </summary>
	public GameObject m_Numbers;
	public GameObject m_Prefab;


	/// <summary>
	/// Seconds between revealing consecutive digits; 0 or less reveals them all in one frame.
	/// </summary>
	public float 		m_DelayTime;
	/// <summary>
	/// Horizontal distance between neighbouring digit centres.
	/// </summary>
	public float 		m_NumWidth;
	/// <summary>
	/// Seconds the full number stays up before the exit animation; 0 or less skips this wait.
	/// </summary>
	public float 		m_FullNumberShowTime = 0.5f;

	/// <summary>
	/// Half the span from the first to the last digit centre, used to centre the row on zero.
	/// </summary>
	protected float 		m_TotalHalfWidth;
	protected string 		m_strValue;
	protected CActor 		m_TargetActor;
	
	/// <summary>
	/// Digit objects, reused by index across shows; the list grows only when a longer number
	/// appears.
	/// </summary>
	protected List<BattleNumber>		m_lstDmgNums = new List<BattleNumber>();

	protected static GameObject CreateParent ()
	{	
		if ( ms_Parent == null )
		{
			// A scene object named BattleValue is reused if present; otherwise one is created with
			// a UIPanel at depth 40.
			GameObject par = GameObject.Find("BattleValue");
			if(par == null)
			{
				ms_Parent = NGUIScene.AddGameObject("BattleValue");

				//해당 UI Panel에서 데미지 밸류가 출력된다. 싱글톤이므로 값이 모두 다 같음.
				UIPanel valueUIPanel = ms_Parent.AddComponent<UIPanel>();
				valueUIPanel.depth = 40;
			}
			else
			{
				ms_Parent = par;
			}
		}
		
		return ms_Parent;
	}

	public void SetTarget(CActor actor)
	{
		m_TargetActor = actor;
	}

	public virtual void SetValue(int value)
	{	
		SetStrValue(value);

		//연출.
		StartCoroutine ( ShowValue (value) );
		BattleValuePositioner.Add(m_TargetActor, this);
	}

	private void SetStrValue(int value)
	{	
		m_strValue = value.ToString();
		int len = m_strValue.Length;
		// For 345 with width 20: len is 3 and the half width is 20 * 2 * 0.5 = 20, so the digits
		// sit at -20, 0 and 20.
		m_TotalHalfWidth = m_NumWidth * (len - 1) * 0.5f;
	}
	#region 애니매이션
	private IEnumerator ShowValue (int value)
	{	
		//값에 따라서 숫자를 하나씩 연출함.
		int len = m_strValue.Length;
		for ( int i = 0 ; i < len ; i++ )
		{
			int num = 0;
			// A character that is not a digit, such as a minus sign, fails to parse and shows as
			// 0.
			int.TryParse(m_strValue[i].ToString(), out num);

			//하나씩 연출이 되어야함.
			BattleNumber dnum = GetNumber(i);
			dnum.SetNum(num);
			
			dnum.PlayAnimation();
			//숫자의 위치는 1,2,3를 기준으로 가운데 정렬 되므로.
			dnum.transform.localPosition = GetNumPosition(i);

			// There is no wait after the last digit, so the scale tween follows it at once.
			if(m_DelayTime > 0 && (i < len - 1) )
			{
				yield return new WaitForSeconds ( m_DelayTime );
			}
		}

		TweenScale scale = GetComponent<TweenScale>();

		if(scale != null)
		{
			scale.ResetToBeginning();
			scale.PlayForward(false);
		}

		//전체 숫자 보여줌.
		if(m_FullNumberShowTime > 0)
		{
			yield return new WaitForSeconds ( m_FullNumberShowTime );
		}
		
		//숫자 모두가 올라가고나면 진행됨.
		yield return StartCoroutine ( PlayAnimation () );

		//연출이 끝나면 오브젝트 풀에 반납.
		Recycling ();
	}
	#endregion
	
	protected IEnumerator PlayAnimation()
	{
		Animation ani = m_Numbers.GetComponent<Animation>();
		ani.Play();	
		
		// Polls every 0.1 s, so recycling can come up to that long after the animation ends.
		while(ani.isPlaying)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	private Vector3 GetNumPosition(int idx)
	{
		float posX = -m_TotalHalfWidth + ( m_NumWidth * idx );
		return Vector3.right * posX;
	}

	private BattleNumber GetNumber(int idx)
	{
		BattleNumber num = null;
		// An index past the list creates a new digit; earlier digits were hidden by Recycling and
		// are enabled again here.
		if ( m_lstDmgNums.Count <= idx )
		{
			GameObject go = NGUITools.AddChild( m_Numbers, m_Prefab);
			num = go.GetComponent<BattleNumber>();
			m_lstDmgNums.Add(num);
		}
		else
		{
			num = m_lstDmgNums[idx];
			num.gameObject.SetActive(true);
		}

		return num;
	}
	
	public static void ChangeAllValueToShadowStyle(bool isShadow)
	{
		if(ms_Parent != null)
		{
			// Without includeInactive, inactive pooled values are skipped.
			BattleValueParent[] battleValueParents = ms_Parent.GetComponentsInChildren<BattleValueParent>();
			foreach(BattleValueParent bvp in battleValueParents)
			{
				bvp.SetShadow(isShadow);
			}
		}
	}

	public void SetShadow(bool isShadow)
	{
		foreach(BattleNumber bvp in m_lstDmgNums)
		{
			bvp.SetShadow(isShadow);
		}
	}

	protected virtual void Recycling()
	{
		if ( m_Numbers )
		{
			m_Numbers.GetComponent<UIWidget>().alpha = 1;
			m_Numbers.transform.localPosition = Vector3.zero;
		}
		
		SetShadow(false);
		
		gameObject.SetActive(false);

		
		foreach(BattleNumber bvp in m_lstDmgNums)
		{
			bvp.gameObject.SetActive(false);
		}
		if(m_TargetActor != null)
		{
			// HasParent 에서 삭제됨.
			BattleValuePositioner.Recycle( m_TargetActor, this );
		}
	}
	
	public static void Clear()
	{
		// Positioners are cleared first, then each listed type's instances are destroyed; a new
		// value type is cleared only if it is listed here.
		HasParent<CActor, BattleValuePositioner>.Clear ();
		BattleValue<DamageValue>.Clear();
		BattleValue<HealValue>.Clear();
		BattleValue<ManaValue>.Clear();
		BattleValue<CriticalValue>.Clear();
		BattleValue<FuryValue>.Clear();
		BattleValue<AttackMissValue>.Clear();
		BattleValue<StateEffectValue>.Clear();
	}
}
