/*
 * Struct nested in ShopPanel that holds three int arrays: gold, diamond and validity.
 */
using Configs;
using UnityEngine;
using Protocols;
public partial class ShopPanel : UIControllerBase
{
    public struct ItemValidity
    {
        public int[] gold;
        public int[] diamond;
        public int[] validity;//实际有效天数
    }
}
