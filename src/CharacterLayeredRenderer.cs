/*
 * Keeps a per-character stack of LayerOrder handles and turns each handle's position in the list
 * into a render depth.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterLayeredRenderer  {
    private List<LayerOrder> _renderedObjects;
    private Character _character;
    private AccessoryManager _accessoryManager;
    private float _zOffset;
    private float _zOffsetFromCharacter;

    public void Init(Character character) {
        this._renderedObjects = new List<LayerOrder>();
        this._character = character;
        this._accessoryManager = AccessoryManager.Instance;
        this._zOffset = _accessoryManager.perAccessoryZ;
        this._zOffsetFromCharacter = _accessoryManager.accessoriesPlaneZOffset;
    }

    public int GetTopLayerCount() {
        return this._renderedObjects.Count;
    }

    public void UpdateLayerOrder() {
        // Renumbers the handles 0..n-1, closing gaps left by FreeLayerOrder, and spaces them
        // perAccessoryZ apart from the character plane. With character z 0, a plane offset of -1
        // and a step of 0.1, the third handle gets -0.8.
        var sharedZOffset = _character.transform.position.z + this._zOffsetFromCharacter;
        for (int i = 0; i < this._renderedObjects.Count; i++) {
            var renderedObject = this._renderedObjects[i];
            renderedObject.order = i;
            renderedObject.renderZOffset = sharedZOffset + this._zOffset * renderedObject.order;
        }
    }

    public LayerOrder GetLayerOrder(){
        LayerOrder layerOrder = new LayerOrder();
        // New handles go on top. Their renderZOffset stays 0 until UpdateLayerOrder runs.
        layerOrder.order = this._renderedObjects.Count;
        this._renderedObjects.Add(layerOrder);
        return layerOrder;
    }

    public void FreeLayerOrder(LayerOrder layerOrder) {
        // Removal is by reference, and an unknown handle is ignored.
        this._renderedObjects.Remove(layerOrder);
    }
}

public class LayerOrder {
    public int order;
    public int subLayerItems;
    public float renderZOffset;
}
