/*
 * Crafting version of the gameplay menu. Play closes the menu, help opens the crafting help
 * screen, and a press outside the menu's tray also closes it. Each handler acts only while this
 * screen is open and on top.
 */
using UnityEngine;

public class ScreenCraftingGameplayMenu : ScreenGameplayMenu
{
   

    public ScreenCraftingGameplayMenu(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
    }

    protected override void _onBtnPlayClicked(WMEvent pEvent)
    {
        if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }

        ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_GAMEPLAY_MENU_CLOSE);
    }

    protected override void _onBtnHelpClicked(WMEvent pEvent)
    {
        if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }

        ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_HELP_OPEN);
    }

    /// <summary>
    /// Replaces the base input handling without calling it; _gotInput lets only the first event
    /// through while it stays set.
    /// </summary>
    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        if (_gotInput)
        {
            return;
        }
        _gotInput = true;

        if (pInput == INPUT_TYPE.MOUSE)
        {
            if (pPhase == INPUT_PHASE.DOWN)
            {
             
                    // Treats the tray as spanning ±renderWidth/2 around x 0. With a width of 800,
                    // a press at x 450 or -450 closes the menu.
                    if (pPointer.viewportAtZ(0f).x > _tray.renderWidth / 2f || pPointer.viewportAtZ(0f).x < -_tray.renderWidth / 2f)
                    {
                        ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_GAMEPLAY_MENU_CLOSE);

                    }
             
            }
        }
    }
    
}
