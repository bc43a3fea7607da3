// Stand-in for NGUI's UISlider (a draggable progress bar), written from the scripts' calls.
public class UISlider : UIProgressBar
{
}
