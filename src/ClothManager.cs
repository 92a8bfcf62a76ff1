/*
 * Creates and destroys the draggable cloth objects shown while a cloth accessory is moved, and
 * holds the wobbly material and inertia scale those objects read. Init stores the parent transform
 * only in play mode; GetClothGOFromClothAccessory instantiates the prefab under it and hands it
 * the accessory.
 */
using UnityEngine;

public class ClothManager : MonoBehaviour
{

    public DraggableCloth draggableClothPrefab;

    public Material wooblyClothMaterial;

    Transform _trans;

    public Vector4 innertiaScale = Vector4.one;

    public void Init(Transform trans)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _trans = trans;
    }

    public GameObject GetClothGOFromClothAccessory(ClothAccessory cloth)
    {
        var draggableCloth = Utils.InstantiateAndParent(draggableClothPrefab, _trans);
        draggableCloth.Setup(cloth);
        return draggableCloth.gameObject;
    }

    public void FreeClothGO(GameObject clothGO)
    {
        GameObject.Destroy(clothGO);
    }
}
