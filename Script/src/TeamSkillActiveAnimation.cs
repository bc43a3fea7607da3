/*
 * Plays a team skill cut-in: for each target in turn, an illustration using that actor's job
 * texture, then a row of skill cards revealed one at a time. The whole object then destroys
 * itself. ActiveSkill loads a prefab chosen by attribute, and SetSkill starts the coroutine that
 * runs the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamSkillActiveAnimation : MonoBehaviour
{
	public GameObject	m_Illust;
	public GameObject	m_Card;

	/// <summary>
	/// Speed factor passed to the effect manager for each illustration effect.
	/// </summary>
	public float		m_fPrefabSpeed = 3.0f;
	public float		m_IllustTime = 0.5f;
	public float		m_CardTime = 0.1f;

	/// <summary>
	/// Returns null and logs an error when no prefab exists for the attribute.
	/// </summary>
	public static TeamSkillActiveAnimation ActiveSkill(string attr, List<CActor> targets)
	{
		string path = "Prefabs/In_Asset/Effect/TeamSkillCut_" + attr;
		GameObject prefab = ResourceDB.GetResource(path);
		if (prefab == null)
		{
			A2X.LogError("Can`t find resource : " + path);
			return null;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		TeamSkillActiveAnimation anim = go.GetComponent<TeamSkillActiveAnimation>();
		anim.SetSkill(targets);
		return anim;
	}

	void Awake()
	{
		Camera camera = GetComponentInChildren<Camera>();
		// Fits the child camera to the screen resolution before anything is shown.
		AutoResolution.SetResolution(camera);
	}

	public void SetSkill( List<CActor> targets)
	{
		if (PlayerHeros.Player != null)
		{
			PlayerHeros.Player.PlayVoice("TeamSkillScene", -1);
		}
		StartCoroutine(PlayAnimation(targets));
	}

	IEnumerator		PlayAnimation(List<CActor> targets)
	{
		// Illustrations play one after another, each destroyed after m_IllustTime, so only one is
		// shown at a time.
		foreach (CActor actor in targets)
		{
			GameObject go = CreateIllust(actor);
			go.SetActive(true);

			AudioLive.PlayClip("B_Skillscene", true);

			yield return new WaitForSeconds(m_IllustTime);

			Destroy(go);
		}

		int count = targets.Count;
		float center = 0;
		// Cards alternate around a center, 2.55 apart. With 3 cards, center 0 gives x = 0, -2.55,
		// 2.55. With 4 cards, center 1.275 gives x = 1.275, -1.275, 3.825, -3.825, so the row
		// stays symmetric.
		if (count % 2 == 0)
		{
			center = 1.275f;
		}
		float prevX = center;
		AudioLive.PlayClip("B_Teamskill2", true);

		List<GameObject> cards = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			CActor actor = targets[i];
			GameObject go = CreateCard(actor);
			float x = 0.0f;
			if ((i + 1) % 2 == 0)
			{
				x = prevX + (i * 2.55f * -1.0f);
			}
			else
			{
				x = prevX + (i * 2.55f);
			}
			prevX = x;
			go.transform.localPosition = new Vector3(x, 0, 0);
			cards.Add(go);
		}

		// All cards are placed first and then switched on one per m_CardTime.
		for (int i = 0; i < cards.Count; i++)
		{
			GameObject card = cards[i];
			card.SetActive(true);

			AudioLive.PlayClip("U_Popup_Mix_20", true);
			yield return new WaitForSeconds(m_CardTime);
		}

		yield return new WaitForSeconds(1.0f);

		// With an empty target list nothing is shown, and the object is destroyed after one
		// second.
		Destroy(gameObject);
	}

	GameObject	CreateIllust(CActor actor)
	{
		GameObject go = Instantiate(m_Illust) as GameObject;
		NsEffectManager.AdjustSpeedRuntime(go, m_fPrefabSpeed);
		go.transform.parent = transform;

		string job = UI_Utill.GetJobBaseTxtrName(actor, string.Empty, "_tx");
		Texture2D texture = ResourceDB.GetTextureData(job);
		MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
		foreach (var renderer in renderers)
		{
			// Writing through renderer.material gives each renderer its own material copy, so the
			// shared prefab material is not changed.
			renderer.material.SetTexture("_MainTex", texture);
		}
		return go;
	}

	GameObject	CreateCard(CActor actor)
	{
		GameObject go = Instantiate(m_Card) as GameObject;
		go.transform.parent = transform;

		string job = UI_Utill.GetJobBaseTxtrName( actor, string.Empty, "_skill");

		// The card expects a child named "Card" with a MeshRenderer below it.
		Material mt = ResourceDB.GetResource<Material>(job, "textures", true);
		MeshRenderer card = go.transform.Find("Card").GetComponentInChildren<MeshRenderer>();
		card.material = mt;
		// Refreshes the shader on the card after its material is replaced.
		AssetBundleManager.RefreshShader(card.gameObject);
		return go;
	}

	void OnDestroy()
	{
	}
}
