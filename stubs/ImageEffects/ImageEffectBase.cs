// Stand-in for Unity's standard image effects' ImageEffectBase (a camera effect drawn with a shader): the shader is held, drawing has no effect.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
}
