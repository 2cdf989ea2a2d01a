/*
 * Image that draws with one material shared by all instances and passes its Saturation value to
 * that material through the mesh. Start assigns the material, and ModifyMesh stamps Saturation
 * into every vertex when the mesh is built.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Happy.UI
{
	public class HappyImage : Image, IMeshModifier
    , IHappyUIBase
    {
        /// <summary>
        /// Static, so the Resources load happens at most once while it stays non-null.
        /// </summary>
        private static Material SharedMaterial = null;

        [SerializeField]private string _uniqueIdentifier;
        [Range(0f, 1f)] public float Saturation = 1f;

        public string UniqueIdentifier 
        {
            get {
                return _uniqueIdentifier;
            }

            set{
                _uniqueIdentifier = value;
            }
        }

        protected override void Start()
        {
            base.Start();

            ApplyMaterial();
            if (mainTexture == null)
            {
                Debug.LogError("Texture is missing for Widget: " + UniqueIdentifier + "\nPlease re-import!");
            }
        }

        protected virtual void ApplyMaterial()
        {
            if (SharedMaterial == null)
            {
                SharedMaterial = Resources.Load<Material>("HappyEffects/SaturationSharedMaterial");
            }
            if (material != SharedMaterial)
            {
                material = SharedMaterial;
            }
        }

        public void ModifyMesh(Mesh verts)
        {

        }

        public void ModifyMesh(VertexHelper verts)
        {
            var count = verts.currentVertCount;
            for (var i = 0; i < count; i++)
            {
                UIVertex vert = new UIVertex();
                verts.PopulateUIVertex (ref vert, i);
                // Saturation goes in uv1.x with y at 0. A changed Saturation reaches the vertices
                // only when the mesh is rebuilt.
                vert.uv1 = new Vector2(Saturation, 0);
                verts.SetUIVertex (vert, i);
            }
        }
    }
}
