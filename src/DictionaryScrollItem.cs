/*
 * Holds one dictionary row's word text, new-word tag and click button for DictionaryPanel's pool.
 */
using UnityEngine;

public class DictionaryScrollItem : SolvaraMonoBehaviour {

    public tk2dTextMesh Word;

    public GameObject NewTag;

    public tk2dUIItem Btn;
}
