/// <summary>
/// Button on a picture with see-through parts (world buttons); it behaves as UIButton.
/// </summary>
public class UIAlphaTextureButton : UIButton
{
}
