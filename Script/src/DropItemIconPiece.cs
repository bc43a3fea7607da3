/*
 * Piece-material variant of the drop icon that draws a texture plus an optional background sprite.
 * Any non-material or non-piece id returns early, leaving the icon blank and m_Type unset.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class DropItemIconPiece : DropItemIcon
{
	public UITexture m_Texture;
	public UISprite  m_BG;

	protected override void SetIcon(string type, string id, int Quality)
	{
		if (type != "Material") {
			return;
		}

		var data = MaterialData.GetData(id);
		if (data.Type != Dalsanex.Net.Constants.MaterialTypes.Piece.ToString()) {
			return;
		}
		m_Texture.mainTexture = MaterialIconPiece.GetPieceTexture(data);
		if (m_BG != null) {
			m_BG.gameObject.SetActive(true);
			m_BG.spriteName = MaterialIconPiece.GetPieceBGSprite(data);
		}

		m_Type = "Material";
	}
}
