/*
 * Small data holders: ProductItem pairs a display name with an index and matches by index,
 * ProductDraw records whether a product failed the age or state check, and ProfileItem carries a
 * name, a value and an optional tag. ToString on ProductItem and ProfileItem returns only the
 * name.
 */
using System;

namespace Library
{

	public class ProductItem
	{
		public string ProdName;
		public string ProdIndex;

		public ProductItem(string p_name,string p_index)
		{
            ProdName = p_name;
            ProdIndex = p_index;
		}

        /// <summary>
        /// Only the index is compared, and case is ignored, so "ul1" matches "UL1"; the name plays
        /// no part.
        /// </summary>
        public bool IsEqual(string p_index)
        {
            bool d = false;
            if (String.Compare(ProdIndex, p_index, true) == 0) { d = true; }
            return d;
        }

        public override string ToString()
        {
            return this.ProdName;
        }
    }

    public class ProductDraw
    {
        public string ProdIndex;
        public bool FailAge;
        public bool FailState;

        public ProductDraw(string p_index,bool fail_age,bool fail_state)
        {
            ProdIndex = p_index; FailAge = fail_age; FailState = fail_state;
        }

        /// <summary>
        /// True only when both flags are false; either failure alone makes the draw invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool d = false;
                if (!(FailAge || FailState)) { d = true; }
                return d;
            }
        }
    }

	public class ProfileItem
	{
        public string ItemName;
        public object ItemData;
        public object ItemTag;

		public ProfileItem(string i_name,object i_data)
		{
            ItemName = i_name;
            ItemData = i_data;
            ItemTag = null;
        }

        /// <summary>
        /// The two-argument constructor leaves the tag null.
        /// </summary>
        public ProfileItem(string i_name, object i_data, object i_tag)
        {
            ItemName = i_name;
            ItemData = i_data;
            ItemTag = i_tag;
        }

        public override string ToString()
        {
            return this.ItemName;
        }
    }

    
    public delegate bool EventProfileLoadProdIndex(string Index);
}
