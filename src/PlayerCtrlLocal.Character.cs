using UnityEngine;

public partial class PlayerCtrlLocal
{
    #region Character

    /// <summary>
    /// CakePartyManagerLocal replaces the models (children 0 and 1) with the chosen character's, so
    /// the references to them follow.
    /// </summary>
    public void SetCharacterModels(GameObject Chibi, GameObject Puffed)
    {
        ChibiFull = Chibi;
        PuffedFull = Puffed;
    }

    #endregion
}
