// Stand-in for the Unity engine's Camera: perspective/orthographic projection from its Transform and the Screen; Render draws nothing (stubs/UnityEngine, rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye
        {
            Left = 0,
            Right = 1,
            Mono = 2
        }

        private static readonly List<Camera> s_cameras = new List<Camera>();

        private float _aspect = -1f;
        private bool _hasCustomProjection;
        private Matrix4x4 _projectionMatrix;

        public Camera()
        {
            s_cameras.Add(this);
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The texture being drawn into: the target texture, or none for the screen.
        public RenderTexture activeTexture
        {
            get { return targetTexture; }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera camera in ActiveCameras())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return ActiveCameras().ToArray(); }
        }

        public static int allCamerasCount
        {
            get { return ActiveCameras().Count; }
        }

        private static List<Camera> ActiveCameras()
        {
            s_cameras.RemoveAll(c => c == null);
            List<Camera> result = new List<Camera>();
            foreach (Camera camera in s_cameras)
            {
                if (camera.gameObject != null && camera.isActiveAndEnabled)
                {
                    result.Add(camera);
                }
            }
            result.Sort((a, b) => a.depth.CompareTo(b.depth));
            return result;
        }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float w = TargetWidth, h = TargetHeight;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }

        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect
        {
            get
            {
                if (_aspect > 0f)
                {
                    return _aspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { _aspect = value; }
        }

        public void ResetAspect()
        {
            _aspect = -1f;
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_hasCustomProjection)
                {
                    return _projectionMatrix;
                }
                if (orthographic)
                {
                    float halfWidth = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set
            {
                _projectionMatrix = value;
                _hasCustomProjection = true;
            }
        }

        public void ResetProjectionMatrix()
        {
            _hasCustomProjection = false;
        }

        // Camera space looks down -z (OpenGL convention); scale of the transform is ignored.
        public Matrix4x4 worldToCameraMatrix
        {
            // This matrix is read-only in this stub, unlike Unity, where worldToCameraMatrix can
            // also be assigned to override the transform until ResetWorldToCameraMatrix is called.
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * unscaledLocalToWorldMatrix.inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        private Matrix4x4 unscaledLocalToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cameraPoint = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(cameraPoint.x, cameraPoint.y, cameraPoint.z, 1f);
            if (clip.w == 0f)
            {
                return new Vector3(0.5f, 0.5f, -cameraPoint.z);
            }
            return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -cameraPoint.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        // z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return cameraToWorldMatrix.MultiplyPoint3x4(ViewportToCameraPoint(position.x, position.y, position.z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Matrix4x4 cameraToWorld = cameraToWorldMatrix;
            Vector3 near = cameraToWorld.MultiplyPoint3x4(ViewportToCameraPoint(position.x, position.y, nearClipPlane));
            Vector3 far = cameraToWorld.MultiplyPoint3x4(ViewportToCameraPoint(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // Corners in the camera's local space (z forward): bottom-left, top-left, top-right, bottom-right.
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            // The eye argument is ignored in this stub, unlike Unity, which uses that eye's
            // projection when the camera renders in stereo.
            Vector2[] corners =
            {
                new Vector2(viewport.xMin, viewport.yMin),
                new Vector2(viewport.xMin, viewport.yMax),
                new Vector2(viewport.xMax, viewport.yMax),
                new Vector2(viewport.xMax, viewport.yMin)
            };
            // An array shorter than four gets only as many corners as fit in this stub, unlike
            // Unity, which throws an ArgumentException when the array holds fewer than four.
            for (int i = 0; i < 4 && i < outCorners.Length; i++)
            {
                Vector3 p = ViewportToCameraPoint(corners[i].x, corners[i].y, z);
                outCorners[i] = new Vector3(p.x, p.y, -p.z);
            }
        }

        // A point in camera space (looking down -z) at the given viewport coordinates and distance.
        private Vector3 ViewportToCameraPoint(float x, float y, float distance)
        {
            Matrix4x4 inverseProjection = projectionMatrix.inverse;
            float ndcX = x * 2f - 1f, ndcY = y * 2f - 1f;
            Vector3 near = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
            Vector3 far = inverseProjection.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
            float depthRange = far.z - near.z;
            float t = depthRange == 0f ? 0f : (-distance - near.z) / depthRange;
            return Vector3.LerpUnclamped(near, far, t);
        }

        // No renderer here: nothing is drawn, so the target keeps its contents.
        public void Render()
        {
        }
    }
}
