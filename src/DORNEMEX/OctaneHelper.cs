using UnityEngine;

#if OCTANE_RENDER
using OctaneCamera = OctaneRender.RenderCamera;
#endif

#pragma warning disable 0649 // variable never set

namespace DORNEMEX
{
  public class OctaneHelper : MonoBehaviour
  {
    private const int IMG_WIDTH   = 1920;
    private const int IMG_HEIGHT  = 1080;

    private const int FINAL_SAMPLE_CAP = 1000;
    private const int EDIT_SAMPLE_CAP  = 200;
    
    private const int RESPONSE_OFF   = 400;
    private const int RESPONSE_SRGB  = 401;

    public Camera m_camera;
    public Light m_sun;

    public void PrepareForRender()
    {
#if OCTANE_RENDER
      m_octane_camera.maxSamples    = FINAL_SAMPLE_CAP;
      
      OctaneRender.settings.maxQuality = true;
      OctaneRender.settings.resolutionImageWidth = IMG_WIDTH;
      OctaneRender.settings.resolutionImageHeight = IMG_HEIGHT;
      OctaneRender.settings.gammaResponse = RESPONSE_OFF;
      OctaneRender.settings.backplateImageResize = true;
#endif
    }

    public void PrepareForEditing()
    {
#if OCTANE_RENDER
      m_octane_camera.maxSamples = EDIT_SAMPLE_CAP;
      
      OctaneRender.settings.maxQuality = false;
      OctaneRender.settings.resolutionImageWidth = 1920;
      OctaneRender.settings.resolutionImageHeight = 1080;
      OctaneRender.settings.gammaResponse = RESPONSE_OFF;
      OctaneRender.settings.backplateImageResize = false;
#endif
    }
  }
}
