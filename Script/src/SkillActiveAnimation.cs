/// <summary>
/// Plays a skill cut-in. ActiveSkill loads the prefab named by the attribute, such as
/// "SkillCut_Fire" for attr "Fire", instantiates it and calls SetSkill; it returns null when the
/// prefab is missing. SetSkill fits the child camera to the screen, puts the actor's job texture on
/// every mesh renderer under m_IllustParent and plays a sound.
/// </summary>
public class SkillActiveAnimation : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject m_IllustParent;

	public static SkillActiveAnimation ActiveSkill( string skillName, string attr, CActor actor )
	{
		string res_path = "Prefabs/In_Asset/Effect/SkillCut_"+attr;
		UnityEngine.GameObject res = ResourceDB.GetResource( res_path );

		if( null == res )
		{
			A2X.LogError("Can`t find resource : " + res_path);
			return null;
		}

		UnityEngine.GameObject root = UnityEngine.Object.Instantiate(res) as UnityEngine.GameObject;
		SkillActiveAnimation scp = root.GetComponent<SkillActiveAnimation>();
		scp.SetSkill( skillName, actor, attr );
		return scp;
	}

	public void SetSkill( string skillName, CActor actor, string attr)
	{
				UnityEngine.Camera cam = GetComponentInChildren<UnityEngine.Camera>();
				AutoResolution.SetResolution( cam );

				string resName = UI_Utill.GetJobBaseTxtrName( actor, "", "_tx" );
				UnityEngine.Texture2D tex = ResourceDB.GetTextureData( resName );

				// baseTexture
				UnityEngine.MeshRenderer[] renderers = m_IllustParent.GetComponentsInChildren<UnityEngine.MeshRenderer>();
				foreach( UnityEngine.MeshRenderer renderer in renderers )
				{
					// Reading renderer.material gives each renderer its own material instance, so
					// the texture change does not touch the shared material.
					renderer.material.SetTexture("_MainTex", tex);
				}

				AudioLive.PlayClip("B_Skillscene",true);
	}

	void OnDestroy()
	{
	}
}
