/*
 * Writes one color every frame into a named color property on the material of each listed
 * MeshRenderer.
 */
using UnityEngine;

public class Animator_material : MonoBehaviour {

    public Color color;

    [System.Serializable]
    public class Animator_materail_pair{
        public MeshRenderer meshRenderer;
        public string color_name;

        private Material _mat;

        /// <summary>
        /// Caches sharedMaterial on first use, so the color lands on the shared asset and every
        /// renderer using it changes too.
        /// </summary>
        public Material material{
            get{
                if(_mat == null){
                    _mat = meshRenderer.sharedMaterial;
                }

                return _mat;
            }
        }

        public void Set_Color(Color color){
            material.SetColor(color_name, color);
        }
    }

    public Animator_materail_pair[] materials;

    private void Update() {

        // A null array counts as empty, so Update does nothing.
        int length = materials != null ? materials.Length : 0;

        for(int i = 0 ; i < length ; i++){
            materials[i].Set_Color(color);
        }
    }
}
