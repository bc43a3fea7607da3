/*
 * One tile of the battle grid. It clones its own tile and selection-mark materials and tints the
 * tile with a color chosen by ShowTypes. Coroutines animate the tile's alpha and scale for fade in
 * and out, a scale splash and an endless flicker. The coroutine handles are kept so that Show,
 * Hide, StopFlicker and Close can stop running animations, and Close stops all of them and resets
 * the tile. Cell indices start at 1 and run row by row over three columns, and Member holds the
 * unit standing on the cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleCell : MonoBehaviour
{
	static public int X = 3;
	static public int Y = 5;

	public enum MaterialTypes
	{
		Normal,
		Select,
	}

	public enum ShowTypes
	{
		Basic,
		Hit,
		Buff,
		Select,
		Disable,
		Other
	}

    public enum TeamTypes
    {
        Ally,
        Enemy,
    }

	public static float UnusableAlpha = 0.5f;
	public static float UsableAlpha = 1.0f;

    public int m_CellIndex;

	static private Dictionary<MaterialTypes, Material> ms_CellMaterials = new Dictionary<MaterialTypes, Material>();

	public GameObject m_CellObject;
	public GameObject m_CellSelectedObject;

    public TeamTypes m_TeamType;

	private Material m_CellMaterial;
	private Color m_OriginalColor;
	private Vector3 m_OriginalScale;

    public BattleMember Member { get; set; }

	private Coroutine m_FlickerCoroutine;
	private Coroutine m_SplashCoroutine;
	private Coroutine m_FadeAlphaCoroutine;

	private Dictionary<ShowTypes, Color> m_Colors = new Dictionary<ShowTypes, Color>();

	public string m_ShaderColorName = "_TintColor";

	private void Awake ()
	{
		// 소유한 머테리얼을 사용할 수 있도록 머테리얼 복제
		Renderer renderer = m_CellObject.GetComponent<Renderer>();
		m_CellMaterial = new Material(renderer.material);
		renderer.material = m_CellMaterial;
		// The tint read here becomes the Basic color and is what RevertColor restores.
		m_OriginalColor = m_CellMaterial.GetColor(m_ShaderColorName);
		m_OriginalScale = m_CellObject.transform.localScale;

		renderer = m_CellSelectedObject.GetComponent<Renderer>();
		Material material = new Material(renderer.material);
		renderer.material = material;
		m_CellSelectedObject.gameObject.SetActive(false);
		
		InitColor();
	}

    void OnDestroy()
	{
        ms_CellMaterials.Clear();
    }

	private void InitColor()
	{
		m_Colors.Clear();
		m_Colors.Add(ShowTypes.Basic, m_OriginalColor);
		m_Colors.Add(ShowTypes.Hit, Color.red);
		m_Colors.Add(ShowTypes.Buff, Color.green);
		m_Colors.Add(ShowTypes.Select, Color.yellow);
		m_Colors.Add(ShowTypes.Disable, Color.black);
		m_Colors.Add(ShowTypes.Other, Color.blue);
	}

	/// <summary>
	/// Restores the original tint with zero alpha and hides the tile and the mark. It does not stop
	/// coroutines; Close does that after calling it.
	/// </summary>
	public void Initilize()
	{
		Member = null;
		RevertColor();
		SetAlpha(0f);
		m_CellObject.SetActive(false);
		HideTargetMark();
	}

	public bool IsShow
	{
		get { return m_CellObject.activeSelf; }
	}

	public void Close()
	{
		Initilize();
		StopAllCoroutines();
		m_FlickerCoroutine = null;
		m_SplashCoroutine = null;
		m_FadeAlphaCoroutine = null;
	}

	public void SetAlpha(float alpha)
	{
		// Changes only alpha and keeps the tint's RGB.
		Color color = m_CellMaterial.GetColor(m_ShaderColorName);
		color.a = alpha;
		m_CellMaterial.SetColor(m_ShaderColorName, color);
	}

	public void SetColor(ShowTypes type)
	{
		SetColor(m_Colors[type]);
	}

	public void SetColor(Color color)
	{
		// Keeps the current alpha, so a tint change does not disturb a running fade or flicker.
		color.a = m_CellMaterial.GetColor(m_ShaderColorName).a;
		m_CellMaterial.SetColor(m_ShaderColorName, color);
	}

	public void SetSelectedMarkColor(Color color)
	{
		Renderer renderer = m_CellSelectedObject.GetComponentInChildren<Renderer>();
		// The mark keeps its own alpha and takes only RGB from the argument.
		color.a = renderer.material.GetColor("_TintColor").a;
		renderer.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, color.a));
	}

	public void HideTargetMark()
	{
		m_CellSelectedObject.SetActive(false);	
	}

	public void ShowTargetMark()
	{
		// The scale tween replays only when the mark becomes visible, not on repeated calls while
		// it is already shown.
		if(!m_CellSelectedObject.activeSelf)
		{
			m_CellSelectedObject.SetActive(true);

			TweenScale tween = m_CellSelectedObject.GetComponent<TweenScale>();
			tween.PlayForward(true);
		}
	}

	public void Show(ShowTypes type)
	{
		// Stops a pending fade-out or splash so that neither can hide or rescale the tile after it
		// has been shown again.
		if (m_SplashCoroutine != null)
			StopCoroutine(m_SplashCoroutine);
		if (m_FadeAlphaCoroutine != null)
			StopCoroutine(m_FadeAlphaCoroutine);

		m_CellObject.SetActive(true);
		SetColor(type);
		// Undoes any enlargement a splash left behind.
		m_CellObject.transform.localScale = m_OriginalScale;
	}

	public void FadeInShow(ShowTypes type, float alpha = 1f)
	{		
		Show(type);
		StartCoroutine(FadeAlpha(true, alpha));
	}

	public void Hide()
	{
		if (IsFlicker)
			StopFlicker();
		m_CellObject.SetActive(false);
		SetAlpha(0f);
	}

	public void FadeOutHide()
	{
		if (IsFlicker)
			StopFlicker();
		m_FadeAlphaCoroutine = StartCoroutine(FadeAlpha(false, 0f));
	}

	public void SplashHide()
	{
		FadeOutHide();
		// The splash runs alongside the fade-out and ends once the fade deactivates the tile.
		m_SplashCoroutine = StartCoroutine(Splash());
	}

	IEnumerator FadeAlpha(bool fadeIn, float destAlpha)
	{
		// A full alpha change from 0 to 1 takes 0.25 seconds.
		float time = 0.25f;
        Color clr = m_CellMaterial.GetColor(m_ShaderColorName);
        float currentAlpha = clr.a;
		float t = 0f;

		// The starting t comes from the current alpha, so a tile that is already partly faded
		// finishes sooner. For a fade-out to 0 from alpha 1, t starts at 0.
		if (fadeIn)
            t = currentAlpha / destAlpha;
		else
            t = (1f - currentAlpha) / (1f - destAlpha);

		do
		{
			t += Time.deltaTime / time;
            float alpha = Mathf.Lerp(currentAlpha, destAlpha, t);
            SetAlpha(alpha);

			if(t >= 1f)
			{
				// Only a fade-out deactivates the tile and hides the mark, and only once t reaches
				// 1.
				if(!fadeIn)
				{
					m_CellObject.SetActive(false);
					HideTargetMark();
				}
				break;
			}
			yield return null;
		} while (true);
	}

	IEnumerator Splash()
	{
		float t = 0f;
		float scaleValue = 1.5f;
        float time = 0.25f;
		Vector3 splashScale = m_OriginalScale * scaleValue;

		do
		{
			t += Time.deltaTime / time;
            Vector3 scale = Vector3.Lerp(m_OriginalScale, splashScale, t);
			// Keeping z at 1 means only x and y grow. Lerp clamps t, so the tile holds at 1.5x
			// until it is deactivated and then returns to its original scale.
			scale.z = 1f;
            m_CellObject.transform.localScale = scale;

            if (m_CellObject.activeSelf == false)
			{
                m_CellObject.transform.localScale = m_OriginalScale;
				break;
			}
			yield return null;
		} while (true);

		m_SplashCoroutine = null;
	}

	public void Select(ShowTypes type)
	{
		ShowTargetMark();
		m_CellObject.SetActive(true);
		Color clr = m_Colors[type];
      	SetColor(clr);
		PlayFlicker();
	}

    public void PlayFlicker(float minAlpha = 0f, float maxAlpha = 1f)
	{
		// Only one flicker runs at a time. Repeated calls are ignored until StopFlicker clears the
		// handle.
		if (m_FlickerCoroutine != null)
			return;

		m_FlickerCoroutine = StartCoroutine(Flicker(minAlpha, maxAlpha));
	}

	public void StopFlicker()
	{	
		if (m_FlickerCoroutine == null)
			return;
		HideTargetMark();
		StopCoroutine(m_FlickerCoroutine);
		m_FlickerCoroutine = null;
	}

    IEnumerator Flicker(float minAlpha = 0f, float maxAlpha = 1f)
	{
        float time = 0.5f;
        float halfPI = Mathf.PI / 2f;

        Color clr = m_CellMaterial.GetColor(m_ShaderColorName);
        float currentAlpha = clr.a;
		float t = (maxAlpha - currentAlpha) / (maxAlpha - minAlpha);

		do
		{
			// Alpha follows |sin(πt/2)| between minAlpha and maxAlpha. Since t grows by 2 each
			// second, alpha goes from min to max and back once per second; for example, t = 1
			// gives maxAlpha. The loop never ends on its own, so only StopFlicker or Close stops
			// it.
			t += Time.deltaTime / time;
            float alpha = Mathf.Sin(halfPI * t);
            alpha = Mathf.Abs(alpha);
            alpha = minAlpha + (alpha * (maxAlpha - minAlpha));
            SetAlpha(alpha);
			yield return null;
		} while (true);
	}

	public void RevertColor()
	{
        m_CellMaterial.SetColor(m_ShaderColorName, new Color(m_OriginalColor.r, m_OriginalColor.g, m_OriginalColor.b, m_OriginalColor.a));
	}

	public AXIS2 Get2DCoordinate()
	{
		return Calc2DCoordinate(m_CellIndex);
	}

	/// <summary>
	/// Indices are 1-based over three columns. Example: index 5 gives X = 4 % 3 = 1 and Y = 4 / 3 =
	/// 1, and index 1 gives (0, 0).
	/// </summary>
	public static AXIS2 Calc2DCoordinate(int index)
	{
		return new AXIS2
		{
			X = (index - 1) % 3,
			Y = (index - 1) / 3
		};
	}

	public static int Convert2DCoordToIndex(AXIS2 coord)
	{
		// Inverse of Calc2DCoordinate: (1, 1) gives 1 * 3 + 1 + 1 = 5.
		return coord.Y * 3 + coord.X + 1;
	}

	public bool IsNotDeploy
	{
		get
		{
			// True only when a member is present and dead. An empty cell gives false.
			if (Member != null && Member.IsDied == true)
				return true;
			return false;
		}
	}

	public bool IsOnTheMember
	{
		get
		{
			var ret = true;
			// True when a member is present and alive.
			return Member != null && Member.IsDied != ret;
		}
	}

	public bool IsFlicker
	{
		get
		{
			return (m_FlickerCoroutine != null);
		}
	}
}
