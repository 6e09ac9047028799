/*
 * An empty floating-panel singleton with no members of its own; everything it does is inherited.
 */
using UnityEngine;

public class BountyClearedPanel : SolvaraMonoSingletonFloatingPanel<BountyClearedPanel> {
}
