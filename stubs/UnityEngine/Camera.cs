// Stand-in for UnityEngine.Camera: renders nothing; a perspective projection from its transform,
// fieldOfView and the Screen size, for the scripts' screen, viewport and world conversions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        float[] cullDistances = new float[32];

        static Camera() { EngineLoop.OnReset(enabledCameras.Clear); }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                var live = enabledCameras.Where(c => c != null && c.isActiveAndEnabled).ToList();
                return live.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? live.FirstOrDefault();
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }

        // Per-layer cull distances (0: the far clip plane); 32 values.
        public float[] layerCullDistances
        {
            get { return (float[])cullDistances.Clone(); }
            set
            {
                if (value == null || value.Length != 32) { Debug.LogError("Array needs to contain exactly 32 floats for layerCullDistances."); return; }
                cullDistances = (float[])value.Clone();
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        float TanHalfFov { get { return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // x, y in 0..1 across the view; z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float th = TanHalfFov;
            return new Vector3(
                0.5f + local.x / (2f * local.z * th * aspect),
                0.5f + local.y / (2f * local.z * th),
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        Vector3 ViewportToWorld(Vector3 position)
        {
            Transform t = transform;
            float th = TanHalfFov, z = position.z;
            var local = new Vector3((position.x - 0.5f) * 2f * th * aspect * z, (position.y - 0.5f) * 2f * th * z, z);
            return t.position + t.rotation * local;
        }

        // z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorld(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        // From the near clip plane, through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            return new Ray(near, near - transform.position);
        }

        internal override void OnEnabled() { if (!enabledCameras.Contains(this)) enabledCameras.Add(this); }
        internal override void OnDisabled() { enabledCameras.Remove(this); }
    }
}
