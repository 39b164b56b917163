using UnityEngine;

/// <summary>
/// Allow the creation of CubeMap from a specific gameObject viewport point
/// </summary>
public class CubeMapMaker : MonoBehaviour
{

    public Cubemap cubeMap;

    [ContextMenu("CreateCubeMap")]
    public void CreateCubeMap()
    {
        if(cubeMap != null)
        {
            // We create the camera
            Camera camera = gameObject.AddComponent<Camera>();
            camera.RenderToCubemap(cubeMap);

            // DestroyImmediate lets this run from the context menu in edit mode.
            DestroyImmediate(camera);
        }
        else
        {
            Debug.LogError("CubeMap not found (please reference 'cubeMap' in inspector");
        }
    }
}
