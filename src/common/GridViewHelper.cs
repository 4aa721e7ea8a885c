/*
 * Compares grid rows by the value in one chosen column, so rows can be deduplicated or grouped on
 * that column's values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace brasalio.common
{
    public class GridViewHelper
    {
        public GridViewHelper()
        {
        }
    }

    public class DataComparer : IEqualityComparer<DataGridViewRow>
    {
        private int index = 0;
        
        public DataComparer(int colindex)
        {
            this.index = colindex;
        }

        private DataComparer()
        {
            
        }

        #region IEqualityComparer Members

        /// <summary>
        /// Rows match when their values at the stored column index are equal by Equals, which keeps
        /// this consistent with GetHashCode below.
        /// </summary>
        public bool Equals(DataGridViewRow x, DataGridViewRow y)
        {
            return x.Cells[index].Value.Equals(y.Cells[index].Value);
        }

        public int GetHashCode(DataGridViewRow obj)
        {
            return obj.Cells[index].Value.GetHashCode();
        }

        #endregion
    }
}
