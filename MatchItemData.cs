/*
 * Holds one detected match: its MatchType, an optional center bun, its orientation, and the
 * matched buns in a Hashtable keyed by string. Info builds a debug line listing each bun's grid
 * coordinates and type.
 */
using UnityEngine;
using System.Collections;

public class MatchItemData
{
    public MatchType itemType;
    public SpriteBun bunCenter;
    public bool isHorizontal;
    public Hashtable hashBun = new Hashtable();

    public string Info()
    {
        string strReturn = "Type=" + itemType.ToString() + " hashBun count=" + hashBun.Count;
        if (null != bunCenter) {
            strReturn += ";center=[" + bunCenter.Cell.x + "," + bunCenter.Cell.y + "]";
        }
        strReturn += "\n\rbuns:";

        foreach (string key in hashBun.Keys) {
            SpriteBun sb = (SpriteBun)hashBun[key];

            strReturn += "[" + sb.Cell.x + "," + sb.Cell.y + ",type:" + sb.bunType + "]";
        }

        return strReturn;
    }
}
