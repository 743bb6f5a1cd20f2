/*
 * Produces a blurred copy of a camera's image each frame and publishes it to all shaders as
 * _BlurredBackground. A command buffer, rebuilt in LateUpdate, runs a horizontal then a vertical
 * Gaussian pass over one full-screen triangle, with a temporary texture between the passes.
 * OnEnable attaches the buffer to the camera's DORNEMEXCamera at ColorSetup, and OnDisable removes
 * it and frees both textures. SetBlurParams turns the standard deviation into the kernel the
 * material reads.
 */
using DORNEMEX;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

[RequireComponent(typeof(Camera))]
public class UIBlurSource : MonoBehaviour
{
    /// <summary>
    /// OnValidate keeps this non-negative, and changes reach the material through SetBlurParams.
    /// </summary>
    [SerializeField] float m_standard_deviation = 2f;

    Camera         m_camera;
    CommandBuffer  m_cmd_buffer;
    Material       m_blur_mat;
    Mesh           m_fullscreen;
    RenderTexture  m_blurred_rt;
    RenderTexture  m_temp_rt;

    public void SetBlurParams(float std_dev)
    {
        m_standard_deviation = std_dev;

        const int   s      = 9;
        const float radius = 2.5f;
        // Nine taps on each side plus the centre give 19 weights. The taps span radius standard
        // deviations, so the outermost sample sits at 2.5 sigma.
        float[] kernel     = new float[2 * s + 1];

        {
            // Worked example: std_dev 2 gives step 2.5*2/9 ≈ 0.556 and outermost x = 5, so the
            // edge weight is exp(-25/8) ≈ 0.044 before normalising.
            float step = radius * std_dev / s;
            float sum  = 0f;

            int i_k = 0;
            for (int i = -s; i <= s; ++i)
            {
                float x = i * step;

                float w = Mathf.Exp(-x * x / (2 * std_dev * std_dev));

                sum += w;

                kernel[i_k] = w;
                i_k++;
            }

            // Normalize
            float k_mul = 1f / sum;
            // Dividing by the sum makes the 19 weights add up to 1, so the blur keeps overall
            // brightness.
            for (var i = 0; i < i_k; ++i)
                kernel[i] *= k_mul;

            // Needs m_blur_mat, which Awake creates; that is why OnValidate checks it first.
            m_blur_mat.SetInt("sample_count", 2*s+1);
            m_blur_mat.SetFloat("sample_distance", step);
            m_blur_mat.SetFloatArray("kernel", kernel);
        }
    }

    /// <summary>
    /// Reuses the texture while its size matches, and a size change releases it and builds a new
    /// one. Only width and height are compared, so other descriptor changes do not trigger a
    /// rebuild. A texture whose GPU resource is gone is created again.
    /// </summary>
    void update_rt(ref RenderTexture rt, RenderTextureDescriptor desc)
    {
        if (rt == null)
        {
            rt = new RenderTexture(desc);
        }
        else if (rt.width != desc.width || rt.height != desc.height)
        {
            rt.Release();
            rt = new RenderTexture(desc);
        }

        if (!rt.IsCreated())
        {
            rt.Create();
        }
    }

    void Awake()
    {
        m_camera       = GetComponent<Camera>();
        m_cmd_buffer   = new CommandBuffer();
        var blur_shade = Shader.Find("Hidden/DORNEMEX/UIBlur");
        m_blur_mat     = new Material(blur_shade);

        // One triangle whose corners reach past (-1,-1) and (1,1) contains the whole -1..1 square,
        // and it is drawn with an identity matrix.
        m_fullscreen = new Mesh();
        m_fullscreen.vertices  = new Vector3[]
        {
            new Vector3(-1f,3f,0f), new Vector3(-1f,-1f,0f), new Vector3(3f,-1f,0f)
        };
        m_fullscreen.triangles = new int[]
        {
            0, 1, 2
        };
        // Passing true drops the CPU-side copy; the mesh is not edited after this.
        m_fullscreen.UploadMeshData(true);
    }

    void LateUpdate()
    {
        var rt_desc = new RenderTextureDescriptor
        {
            width            = m_camera.pixelWidth,
            height           = m_camera.pixelHeight,
            colorFormat      = RenderTextureFormat.ARGB32,
            depthBufferBits  = 0,
            volumeDepth      = 1,
            autoGenerateMips = false,
            msaaSamples      = 1,
            enableRandomWrite= false,
            dimension        = TextureDimension.Tex2D,
            sRGB             = true
        };

        update_rt(ref m_temp_rt,    rt_desc);
        update_rt(ref m_blurred_rt, rt_desc);

        // Set every frame because update_rt may have replaced the texture object after a resize.
        Shader.SetGlobalTexture("_BlurredBackground", m_blurred_rt);

        // The buffer stays attached to the camera, so its contents are rebuilt in place each frame
        // instead of being added again.
        m_cmd_buffer.Clear();
        
        m_cmd_buffer.SetRenderTarget(m_temp_rt);
        // The first pass reads the camera's colour target and writes horizontally blurred pixels
        // into the temporary texture.
        m_cmd_buffer.SetGlobalTexture("_MainTex", BuiltinRenderTextureType.CameraTarget);
        m_cmd_buffer.DrawMesh(m_fullscreen, Matrix4x4.identity, m_blur_mat, 0, (int)Pass.HorizontalBlur);

        m_cmd_buffer.SetRenderTarget(m_blurred_rt);
        // The second pass blurs that result vertically into the published texture.
        m_cmd_buffer.SetGlobalTexture("_MainTex", m_temp_rt);
        m_cmd_buffer.DrawMesh(m_fullscreen, Matrix4x4.identity, m_blur_mat, 0, (int)Pass.VerticalBlur);
    }

    private void OnValidate()
    {
        // Negative inspector values are flipped to positive before they reach the kernel.
        m_standard_deviation = Mathf.Abs(m_standard_deviation);

        if(m_blur_mat != null)
            SetBlurParams(m_standard_deviation);
    }

    void OnEnable()
    {
        // The buffer is only attached when an DORNEMEXCamera is present. Without one, nothing is ever
        // drawn into the blurred texture.
        if (m_camera.TryGetComponent(out DORNEMEXCamera dornemex_camera))
        {
            dornemex_camera.AddCommandBuffer(DORNEMEXPipelineEvent.ColorSetup, m_cmd_buffer);
        }

        SetBlurParams(m_standard_deviation);
    }

    void OnDisable()
    {
        if(m_camera != null)
            if (m_camera.TryGetComponent(out DORNEMEXCamera dornemex_camera))
            {
                dornemex_camera.RemoveCommandBuffer(DORNEMEXPipelineEvent.ColorSetup, m_cmd_buffer);
            }

        // Released and set to null so that the first LateUpdate after re-enabling builds fresh
        // textures.
        if(m_temp_rt != null)
        {
            m_temp_rt.Release();
            m_temp_rt = null;
        }

        if (m_blurred_rt != null)
        {
            m_blurred_rt.Release();
            m_blurred_rt = null;
        }
    }

    void OnDestroy()
    {
        if(m_fullscreen != null)
        {
            Destroy(m_fullscreen);
            m_fullscreen = null;
        }
    }

    /// <summary>
    /// These values are used as shader pass indices, so they must match the pass order in
    /// Hidden/DORNEMEX/UIBlur.
    /// </summary>
    private enum Pass
    {
        HorizontalBlur = 0,
        VerticalBlur = 1,
    }
}
