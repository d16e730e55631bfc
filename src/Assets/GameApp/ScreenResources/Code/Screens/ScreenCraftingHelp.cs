/*
 * Crafting version of the help screen. It builds the same content as ScreenHelp, opens and closes
 * with no transition, and its close button dispatches CRAFTING_HELP_CLOSE only while the screen is
 * open and on top.
 */
using UnityEngine;

public class ScreenCraftingHelp : ScreenHelp
{
    public ScreenCraftingHelp(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
    }

    public override void dispose()
    {
        base.dispose();
    }

    protected override void _buildScreen()
    {
        base._buildScreen();
    }

    

    protected override void _openScreen()
    {
        _onOpenComplete();
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    #region Event Handling

    protected override void _onBtnCloseClicked(WMEvent pEvent)
    {
        if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }

        ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_HELP_CLOSE);
    }

    #endregion
}
