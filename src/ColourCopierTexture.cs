/*
 * Each frame, copies a sprite's colour onto a texture, assigning only when the two colours differ.
 */
using UnityEngine;

public class ColourCopierTexture : MonoBehaviour {
    public UISprite _copyFrom;
    public UITexture _copyTo;
    
    // Update is called once per frame
    void Update () {
        if( _copyFrom.color == _copyTo.color )
        {
            return;
        }
        
        _copyTo.color = _copyFrom.color;
    }
}
