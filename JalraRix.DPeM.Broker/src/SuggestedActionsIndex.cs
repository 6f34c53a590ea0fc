/*
 * Builds a reverse index from programmable keys to the Guids of actions suggested for them by
 * default. The constructor expands each action's DefaultSuggestedFor group names into key ids
 * through the static group table and appends the action's Guid to each key's list. Lookup then
 * answers per key. Keys are stored as the int value of PKID, so callers pass that int.
 */
using System.Collections.Generic;
using JalraRix.DPeM.Broker;
using PelneVio.Common;

class SuggestedActionsIndex
{
    private IDictionary<int, IList<string>> _suggestedActions = new Dictionary<int, IList<string>>();
    
    public SuggestedActionsIndex(IList<IAssignableAction> assignableActions)
    {
        // The typed foreach casts each element to AssignableAction, so any other IAssignableAction
        // implementation throws InvalidCastException here.
        foreach (AssignableAction action in assignableActions)
        {
            foreach (PKID pkId in Parse(action.DefaultSuggestedFor))
            {
                IList<string> suggestedActions;
                
                // A key's list is created on first use. An action whose groups overlap, such as
                // MouseSideButton and MouseSideLeftButton, lands twice in the SIDE_LEFT list.
                if (!_suggestedActions.TryGetValue((int)pkId, out suggestedActions))
                {
                    suggestedActions = new List<string>();
                    _suggestedActions.Add((int)pkId, suggestedActions);
                }
                
                suggestedActions.Add(action.Guid);
            }
        }
    }

    public IList<string> Lookup(int pkId)
    {
        IList<string> suggestedActions;
        
        if (! _suggestedActions.TryGetValue(pkId, out suggestedActions))
        {
            return new List<string>();
        }
        
        // A copy is returned, so callers cannot alter the index. A key with no suggestions gets a
        // fresh empty list rather than null.
        return new List<string>(suggestedActions);
    }
    
    private static IList<PKID> Parse(IEnumerable<string> groupList)
    {
        var pkIdList = new List<PKID>();

        foreach (string pkGroup in groupList)
        {
            // Empty group names are skipped silently, while unknown names are logged and ignored.
            // The result concatenates each group's keys in list order.
            if (pkGroup != string.Empty)
            {
                IEnumerable<PKID> pkGroupPKIDList;

                if (_pkGroupToIdList.TryGetValue(pkGroup, out pkGroupPKIDList))
                {
                    pkIdList.AddRange(pkGroupPKIDList);
                }
                else
                {
                    Logger.LogWarning("No programmable key group registered for pkGroup " + pkGroup);
                }
            }
        }

        return pkIdList;
    }

    static private IDictionary<string, IEnumerable<PKID>> _pkGroupToIdList = new Dictionary<string, IEnumerable<PKID>>()
    {
        { "KeyboardFnKeys", new List<PKID>
        {
            PKID.F1,
            PKID.F2,
            PKID.F3,
            PKID.F4,
            PKID.F5,
            PKID.F6,
            PKID.F7,
            PKID.F8,
            PKID.F9,
            PKID.F10,
            PKID.F11,
            PKID.F12,
            PKID.M1,
            PKID.M2,
            PKID.M3,
            PKID.M4,
            PKID.M5,
            PKID.D1,
            PKID.K1,
            PKID.K2,
            PKID.K3

        } },
        { "MouseMiddleButton", new List<PKID>
        {
            PKID.TOP_MIDDLE
        } },
        { "MouseTiltButton", new List<PKID>
        {
            PKID.TOP_TILT_LEFT,
            PKID.TOP_TILT_RIGHT
        } },
        { "MouseSideButton", new List<PKID>
        {
            PKID.SIDE_LEFT,
            PKID.SIDE_RIGHT
        }},            
        { "MouseSideLeftButton", new List<PKID>
        {
            PKID.SIDE_LEFT
        }},
        { "MouseSideRightButton", new List<PKID>
        {
            PKID.SIDE_RIGHT
        }}            
    };
}
