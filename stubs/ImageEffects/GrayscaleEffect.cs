// Stand-in for Unity's standard image effect GrayscaleEffect (greys the camera image), written from the scripts' calls.

public class GrayscaleEffect : ImageEffectBase
{
}
