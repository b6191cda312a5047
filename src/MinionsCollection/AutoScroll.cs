using System;
using UnityEngine;

namespace MinionsCollection
{
    /// <summary>
    /// Scrolls a tier's grid so that the row of a minion's card is at the top.
    /// </summary>
    public class AutoScroll : MonoBehaviour
    {
        [SerializeField] private int
            columns = 3;
        [SerializeField] private float
            rowHeight = 300f;

        /// <summary>
        /// Indices past the last card, 249, scroll to the last card.
        /// </summary>
        public void To(int index)
        {
            index = Math.Min(index, 249);
            Transform grid = ItemsCollection.Instance.GetItem(index).transform.parent;
            grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, index % 50 / this.columns * this.rowHeight);
        }
    }
}
