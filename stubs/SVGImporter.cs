// Stands in for SVGImporter (vector graphics for UI): an image component holding its asset.
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : Object
    {
    }

    public class SVGImage : MonoBehaviour
    {
        public SVGAsset vectorGraphics;
    }
}
