/*
 * Holds four selectable lists (discounts, products, categories, contracts) and static helpers for
 * login text, "table.extension" type strings and "system-prefix-identity" barcode strings. Callers
 * fill each list's public List, and MarkupIn then reads XML by matching each element's key
 * attribute case-insensitively to an existing item. A match sets that item's Check and lets the
 * item read its own attributes, while unmatched keys are ignored and no items are created.
 * MarkupOut writes only checked items. Product and category items also carry Enable, and Filter
 * turns the current Check into the next Enable so each round can only narrow what may be chosen;
 * product rates are clamped to Max.
 */
using System;
using System.Xml;
using System.Collections;
using System.Globalization;

using Library;

namespace DataNetCommon
{
    // discounts

    public class ModDiscountList {

        /// <summary>
        /// Holds ModDiscountItem objects; every indexer and loop casts its elements to that type,
        /// so adding any other object makes them throw InvalidCastException.
        /// </summary>
        public ArrayList List;

        public ModDiscountList() {
            this.List = new ArrayList();
        }

        public int Count {
            get {
                return List.Count;
            }
        }

        /// <summary>
        /// ArrayList raises ArgumentOutOfRangeException for an index outside 0..Count-1.
        /// </summary>
        public ModDiscountItem this[int i] {
            get {
                return ((ModDiscountItem)List[i]);
            }
        }

        /// <summary>
        /// Linear, case-insensitive search that returns the first item whose ProdIndex matches, or
        /// null when none does; with duplicate keys the later items are never returned here.
        /// </summary>
        public ModDiscountItem this[string ProdIndex] {
            get {
                ModDiscountItem the_item = null;
                foreach(ModDiscountItem item in this.List) {
                    if (string.Compare(item.ProdIndex, ProdIndex, true) == 0) {
                        the_item = item;
                        break;
                    }
                }
                return the_item;
            }
        }

        /// <summary>
        /// Only the first item with a matching key decides the result (its Check); an unknown key
        /// gives false.
        /// </summary>
        public bool IsCheck(string ProdIndex) {
            bool b_check = false;
            foreach(ModDiscountItem item in this.List) {
                if (string.Compare(item.ProdIndex, ProdIndex, true) == 0) {
                    if (item.Check == true) {
                        b_check = true;
                    }
                    break;
                }
            }
            return b_check;
        }

        /// <summary>
        /// Builds a new list holding each item's Clone() in the same order, so adding or removing
        /// items in the copy leaves this list unchanged.
        /// </summary>
        public ModDiscountList Clone() {
            ModDiscountList the_list = new ModDiscountList();
            foreach(ModDiscountItem item in this.List) {
                the_list.List.Add(item.Clone());
            }
            return the_list;
        }

        /// <summary>
        /// Unchecked items are left out, so a list with nothing checked yields an empty
        /// DiscountList root; the Index attribute is set before the item adds its own attributes.
        /// </summary>
        public XmlDocument MarkupOut() {
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("DiscountList");
            foreach(ModDiscountItem item in this.List) {
                if (item.Check == true) {
                    XmlElement e_item = d.CreateElement("DiscountItem");
                    e_item.SetAttribute("Index", item.ProdIndex);
                    item.MarkupOut(e_item);
                    root.AppendChild(e_item);
                }
            }
            d.AppendChild(root);
            return d;
        }

        /// <summary>
        /// Turning off the resolver stops LoadXml from fetching external resources; any parse or
        /// read exception is swallowed, so bad text leaves the list as it was or partly updated.
        /// </summary>
        public void MarkupIn(string t) {
            try {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(t);
                MarkupIn(d);
            } catch {}
        }

        /// <summary>
        /// Existing Check flags are never cleared, so items absent from the XML keep their earlier
        /// state; unlike the product list there is no break, so every item sharing a matching index
        /// is checked and updated.
        /// </summary>
        public void MarkupIn(XmlDocument d) {
            XmlElement root = d.DocumentElement;
            // A missing or differently named root element is ignored without error.
            if (root != null && string.Compare(root.Name, "DiscountList", true) == 0) {
                foreach(XmlNode node in root.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "DiscountItem", true) == 0) {
                        XmlElement e_item = (XmlElement) node;
                        if (e_item.HasAttribute("Index")) {
                            string index = e_item.GetAttribute("Index");
                            foreach(ModDiscountItem item in this.List) {
                                if (string.Compare(index, item.ProdIndex, true) == 0) {
                                    item.Check = true;
                                    item.MarkupIn(e_item);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    // products

    public class ModProductList
    {
        /// <summary>
        /// Holds ModProductItem objects; the typed loops cast every element, so other types throw.
        /// </summary>
        public ArrayList List;

        public ModProductList() {
            this.List = new ArrayList();
        }

        public int Count {
            get {
                return List.Count;
            }
        }

        public ModProductItem this[int i] {
            get {
                return((ModProductItem)List[i]);
            }
        }

        public ModProductItem this[string ProdIndex] {
            get {
                ModProductItem the_item = null;
                foreach(ModProductItem item in this.List) {
                    if (string.Compare(item.ProdIndex, ProdIndex, true) == 0) {
                        the_item = item;
                        break;
                    }
                }
                return the_item;
            }
        }

        /// <summary>
        /// A disabled product always reports false even if its Check is set; only the first item
        /// with the key is tested.
        /// </summary>
        public bool IsCheck(string ProdIndex) {
            bool b_check = false;
            foreach(ModProductItem item in this.List) {
                if (string.Compare(item.ProdIndex, ProdIndex, true) == 0) {
                    if (item.Enable == false) {
                        break;
                    }
                    if (item.Check == true) {
                        b_check = true;
                    }
                    break;
                }
            }
            return b_check;
        }

        public ModProductList Clone() {
            ModProductList the_list = new ModProductList();
            foreach(ModProductItem item in this.List) {
                the_list.List.Add(item.Clone());
            }
            return the_list;
        }
        
        /// <summary>
        /// Runs each item's Filter, turning this round's checked products into the only enabled
        /// ones for the next round.
        /// </summary>
        public void Filter() {
            foreach(ModProductItem item in this.List) {
                item.Filter();
            }
        }

        /// <summary>
        /// Only checked products are written, each as a ProductItem keyed by its Index attribute.
        /// </summary>
        public XmlDocument MarkupOut() {
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("ProductList");
            foreach(ModProductItem item in this.List) {
                if (item.Check == true) {
                    XmlElement e_item = d.CreateElement("ProductItem");
                    e_item.SetAttribute("Index", item.ProdIndex);
                    item.MarkupOut(e_item);
                    root.AppendChild(e_item);
                }
            }
            d.AppendChild(root);
            return d;
        }

        public void MarkupIn(string t) {
            try {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(t);
                MarkupIn(d);
            } catch {}
        }

        /// <summary>
        /// Previous checks are kept; a disabled match is skipped and stops the search, and only the
        /// first item with a matching key is updated, so a disabled first duplicate shadows later
        /// ones.
        /// </summary>
        public void MarkupIn(XmlDocument d) {
            XmlElement root = d.DocumentElement;
            if (root != null && string.Compare(root.Name, "ProductList", true) == 0) {
                foreach(XmlNode node in root.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "ProductItem", true) == 0) {
                        XmlElement e_item = (XmlElement) node;
                        if (e_item.HasAttribute("Index")) {
                            string index = e_item.GetAttribute("Index");
                            foreach(ModProductItem item in this.List) {
                                if (string.Compare(index, item.ProdIndex, true) == 0) {
                                    if (item.Enable == false) {
                                        break;
                                    }
                                    item.Check = true;
                                    item.MarkupIn(e_item);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// A product whose 100 rate segments (Rate) are each capped by the segment's Max; Enable gates
    /// whether it can be checked and Filter moves the chosen rates into Max.
    /// </summary>
    public class ModProductItem
    {
        public string CompIndex;

        public string CompName;

        public string ProdIndex;

        public string ProdName;

        public string FormType;

        public string FormName;

        public string Comment;

        /// <summary>
        /// Starts as 100 zeros, so until Filter copies rates in, MarkupIn clamps any positive
        /// incoming rate to 0 (Math.Min(0, 5) = 0), while a negative rate passes through
        /// (Math.Min(0, -2) = -2).
        /// </summary>
        public decimal[] Max;

        /// <summary>
        /// False from the constructor; while false, the product list's MarkupIn will not check this
        /// item and IsCheck returns false.
        /// </summary>
        public bool Enable;

        public bool Check;

        /// <summary>
        /// Segment i is written and read as attribute "_" + (i+1), so Rate[0] maps to "_1" and
        /// Rate[99] to "_100".
        /// </summary>
        public decimal[] Rate;

        public ModProductItem() {
            this.CompIndex = string.Empty;
            this.CompName = string.Empty;
            this.ProdIndex = string.Empty;
            this.ProdName = string.Empty;
            this.FormType = string.Empty;
            this.FormName = string.Empty;
            this.Comment = string.Empty;
            this.Max = new decimal[100];
            this.Enable = false;
            this.Check = false;
            this.Rate = new decimal[100];
        }

        /// <summary>
        /// Arrays are copied element by element into the clone's own new arrays, so changing a rate
        /// in the copy does not touch this item.
        /// </summary>
        public ModProductItem Clone() {
            ModProductItem the_item = new ModProductItem();
            the_item.CompIndex = this.CompIndex;
            the_item.CompName = this.CompName;
            the_item.ProdIndex = this.ProdIndex;
            the_item.ProdName = this.ProdName;
            the_item.FormType = this.FormType;
            the_item.FormName = this.FormName;
            the_item.Comment = this.Comment;
            for(int i = 0; i < this.Max.Length; i++) {
                the_item.Max[i] = this.Max[i];
            }
            the_item.Enable = this.Enable;
            the_item.Check = this.Check;
            for(int i = 0; i < this.Rate.Length; i++) {
                the_item.Rate[i] = this.Rate[i];
            }
            return the_item;
        }

        /// <summary>
        /// Zeros only Rate; Max, Enable and Check keep their values.
        /// </summary>
        public void Clear() {
            for(int i = 0; i < this.Rate.Length; i++) {
                this.Rate[i] = 0;
            }
        }

        /// <summary>
        /// Acts only on enabled items: the chosen rates become the new caps, Enable takes Check,
        /// then Check and Rate reset. Example: Enable and Check true, Rate[0]=5 gives Max[0]=5,
        /// Enable true, Check false, Rate[0]=0; with Check false the item ends disabled. Max must
        /// be copied before Rate is zeroed or all caps become 0.
        /// </summary>
        public void Filter() {
            if (this.Enable == true) {
                for(int i = 0; i < this.Max.Length; i++) {
                    this.Max[i] = this.Rate[i];
                }
                this.Enable = this.Check;
                this.Check = false;
                for(int i = 0; i < this.Rate.Length; i++) {
                    this.Rate[i] = 0;
                }
            }
        }

        /// <summary>
        /// For each of the 100 segments, rate gets this item's rate minus the used value and used
        /// is then overwritten with this item's rate; both arrays must hold at least 100 elements.
        /// Example: used[0]=3, Rate[0]=5 gives rate[0]=2 and used[0]=5. Passing the same used array
        /// to the next call makes its result relative to this item. Returns true if any difference
        /// is above zero.
        /// </summary>
        public bool Commission(decimal[] used, decimal[] rate) {
            bool b_gt_zero = false;
            for(int i_segment = 0; i_segment < 100; i_segment++) {
                rate[i_segment] = this.Rate[i_segment] - used[i_segment];
                if (rate[i_segment] > 0) {
                    b_gt_zero = true;
                }
                used[i_segment] = this.Rate[i_segment];
            }
            return b_gt_zero;
        }

        /// <summary>
        /// Writes only positive rates, so zero or negative segments are omitted and come back as 0
        /// from MarkupIn; e.g. Rate[2]=1.5 becomes attribute "_3".
        /// </summary>
        public void MarkupOut(XmlElement e_item) {
            // rate
            for(int i = 0; i < 100; i++) {
                if (this.Rate[i] > 0) {
                    string t_rate = "_" + Convert.ToString(i + 1);
                    e_item.SetAttribute(t_rate, MyConvert.ToString(this.Rate[i]));
                }
            }
        }

        /// <summary>
        /// All rates reset first, then three sources are applied in order, each clamped to the
        /// segment's Max: RateYear1 fills segment 0, RateRenew fills segments 1 to 99, and any "_n"
        /// attribute overrides segment n-1. Example with Max all 10, RateRenew=4, _3=12: Rate[0]=0,
        /// Rate[2]=10, every other segment 4.
        /// </summary>
        public void MarkupIn(XmlElement e_item) {
            // rate
            for(int i = 0; i < 100; i++) {
                this.Rate[i] = 0;
            }
            if (e_item.HasAttribute("RateYear1")) {
                decimal rate1 = MyConvert.ToDecimal(e_item.GetAttribute("RateYear1"));
                this.Rate[0] = Math.Min(this.Max[0], rate1);
            }
            if (e_item.HasAttribute("RateRenew")) {
                decimal rate1 = MyConvert.ToDecimal(e_item.GetAttribute("RateRenew"));
                for(int i = 1; i < 100; i++) {
                    this.Rate[i] = Math.Min(this.Max[i], rate1);
                }
            }
            for(int i = 0; i < 100; i++) {
                string t_rate = "_" + Convert.ToString(i + 1);
                if (e_item.HasAttribute(t_rate)) {
                    decimal rate1 = MyConvert.ToDecimal(e_item.GetAttribute(t_rate));
                    this.Rate[i] = Math.Min(this.Max[i], rate1);
                }
            }
        }

    }

    /// <summary>
    /// Same list pattern as products, but keyed by Tag and with extra lookups by Group and Tag.
    /// </summary>
    public class ModCategoryList
    {
        public ArrayList List;

        public ModCategoryList() {
            this.List = new ArrayList();
        }

        public int Count {
            get {
                return List.Count;
            }
        }

        public ModCategoryItem this[int i] {
            get {
                return((ModCategoryItem)List[i]);
            }
        }

        /// <summary>
        /// Builds a new list holding each item's Clone() in the same order.
        /// </summary>
        public ModCategoryList Clone() {
            ModCategoryList the_list = new ModCategoryList();
            foreach(ModCategoryItem item in this.List) {
                the_list.List.Add(item.Clone());
            }
            return the_list;
        }

        /// <summary>
        /// Applies ModCategoryItem.Filter to every item, so only checked enabled categories stay
        /// enabled.
        /// </summary>
        public void Filter() {
            foreach(ModCategoryItem item in this.List) {
                item.Filter();
            }
        }

        /// <summary>
        /// Only checked categories are written, each identified by its Tag attribute.
        /// </summary>
        public XmlDocument MarkupOut() {
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("CategoryList");
            foreach(ModCategoryItem item in this.List) {
                if (item.Check == true) {
                    XmlElement e_item = d.CreateElement("CategoryItem");
                    e_item.SetAttribute("Tag", item.Tag);
                    item.MarkupOut(e_item);
                    root.AppendChild(e_item);
                }
            }
            d.AppendChild(root);
            return d;
        }

        public void MarkupIn(string t) {
            try {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(t);
                MarkupIn(d);
            } catch {}
        }

        /// <summary>
        /// Like the product list: earlier checks are kept, a disabled first match is skipped, and
        /// only the first matching Tag is updated.
        /// </summary>
        public void MarkupIn(XmlDocument d) {
            XmlElement root = d.DocumentElement;
            if (root != null && string.Compare(root.Name, "CategoryList", true) == 0) {
                foreach(XmlNode node in root.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "CategoryItem", true) == 0) {
                        XmlElement e_item = (XmlElement) node;
                        if (e_item.HasAttribute("Tag")) {
                            string tag = e_item.GetAttribute("Tag");
                            foreach(ModCategoryItem item in this.List) {
                                if (string.Compare(tag, item.Tag, true) == 0) {
                                    if (item.Enable == false) {
                                        break;
                                    }
                                    item.Check = true;
                                    item.MarkupIn(e_item);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if any item has the group, case-insensitively, whatever its Enable or Check.
        /// </summary>
        public bool HasGroup(string group) {
            bool b_found = false;
            foreach(ModCategoryItem item in this.List) {
                if (string.Compare(group, item.Group, true) == 0) {
                    b_found = true;
                    break;
                }
            }
            return b_found;
        }

        /// <summary>
        /// True if any item has the tag, case-insensitively, whatever its Enable or Check.
        /// </summary>
        public bool HasTag(string tag) {
            bool b_found = false;
            foreach(ModCategoryItem item in this.List) {
                if (string.Compare(tag, item.Tag, true) == 0) {
                    b_found = true;
                    break;
                }
            }
            return b_found;
        }
    }

    /// <summary>
    /// Carries only selection state; its MarkupOut and MarkupIn add and read nothing beyond the Tag
    /// the list handles.
    /// </summary>
    public class ModCategoryItem
    {
        public string Group;

        public string Tag;

        public string Name;

        public bool Enable;

        public bool Check;

        public ModCategoryItem() {
            this.Group = string.Empty;
            this.Tag = string.Empty;
            this.Name = string.Empty;
            this.Enable = false;
            this.Check = false;
        }

        public ModCategoryItem Clone() {
            ModCategoryItem the_item = new ModCategoryItem();
            the_item.Group = this.Group;
            the_item.Tag = this.Tag;
            the_item.Name = this.Name;
            the_item.Enable = this.Enable;
            the_item.Check = this.Check;
            return the_item;
        }

        /// <summary>
        /// Disabled items stay disabled; an enabled item keeps Enable only if it was checked, and
        /// its Check is cleared for the next round.
        /// </summary>
        public void Filter() {
            if (this.Enable == true) {
                this.Enable = this.Check;
                this.Check = false;
            }
        }

        public void MarkupOut(XmlElement e_item) {
        }

        public void MarkupIn(XmlElement e_item) {
        }

    }

    // contract

    public class ModContractList
    {
        public ArrayList List;

        public ModContractList() {
            this.List = new ArrayList();
        }

        public int Count {
            get {
                return List.Count;
            }
        }

        public ModContractItem this[int i] {
            get {
                return((ModContractItem)List[i]);
            }
        }

        /// <summary>
        /// Builds a fresh list from XML rather than updating existing items: each ContractItem
        /// element becomes a checked item, Type stays empty when the attribute is missing, Name is
        /// never set and duplicates are kept. Unparsable text or another root gives an empty list.
        /// </summary>
        public static ModContractList FromMarkup(string t) {
            ModContractList the_list = new ModContractList();
            try {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(t);
                XmlElement e = d.DocumentElement;
                if (e != null && string.Compare(e.Name, "ContractList", true) == 0) {
                    foreach(XmlNode node in e.ChildNodes) {
                        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "ContractItem", true) == 0) {
                            XmlElement i = (XmlElement) node;
                            ModContractItem item = new ModContractItem();
                            if (i.HasAttribute("Type")) {
                                item.Type = i.GetAttribute("Type");
                            }
                            item.Check = true;
                            the_list.List.Add(item);
                        }
                    }
                }
            } catch {}
            return the_list;
        }

        public void Clear() {
            List.Clear();
        }

        /// <summary>
        /// Returns the position ArrayList.Add assigned to the new item.
        /// </summary>
        public int Add(ModContractItem Item) {
            return List.Add(Item);
        }

        /// <summary>
        /// The first item with a matching Type, case-insensitively, decides the result by its
        /// Check; no match gives false.
        /// </summary>
        public bool Test(string Type) {
            bool b_check = false;
            foreach(ModContractItem item in this.List) {
                if (string.Compare(Type, item.Type, true) == 0) {
                    if (item.Check == true) {
                        b_check = true;
                    }
                    break;
                }
            }
            return b_check;
        }

        public ModContractList Clone() {
            ModContractList the_list = new ModContractList();
            foreach(ModContractItem item in this.List) {
                the_list.List.Add(item.Clone());
            }
            return the_list;
        }

        /// <summary>
        /// Only checked contracts are written, keyed by Type; Name is not written.
        /// </summary>
        public XmlDocument MarkupOut() {
            // spawn
            XmlDocument d = new XmlDocument();
            XmlElement root = d.CreateElement("ContractList");
            // release
            foreach(ModContractItem item in this.List) {
                if (item.Check == true) {
                    XmlElement e_item = d.CreateElement("ContractItem");
                    e_item.SetAttribute("Type", item.Type);
                    item.MarkupOut(e_item);
                    root.AppendChild(e_item);
                }
            }
            // orphan
            d.AppendChild(root);
            return d;
        }

        /// <summary>
        /// Disables external resolution and swallows every parse or read failure, leaving items as
        /// they were or partly updated.
        /// </summary>
        public void MarkupIn(string t) {
            try {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(t);
                MarkupIn(d);
            } catch {}
        }

        /// <summary>
        /// Earlier checks are kept, and every item whose Type matches is checked, not just the
        /// first.
        /// </summary>
        public void MarkupIn(XmlDocument d) {
            XmlElement root = d.DocumentElement;
            if (root != null && string.Compare(root.Name, "ContractList", true) == 0) {
                foreach(XmlNode node in root.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, "ContractItem", true) == 0) {
                        XmlElement e_item = (XmlElement) node;
                        if (e_item.HasAttribute("Type")) {
                            string type = e_item.GetAttribute("Type");
                            foreach(ModContractItem item in this.List) {
                                if (string.Compare(type, item.Type, true) == 0) {
                                    item.Check = true;
                                    item.MarkupIn(e_item);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// A contract kind with a selection flag; only Type reaches the XML produced by the list.
    /// </summary>
    public class ModContractItem
    {
        public string Type;

        public string Name;

        public bool Check;

        public ModContractItem() {
            this.Type = string.Empty;
            this.Name = string.Empty;
            this.Check = false;
        }

        public ModContractItem Clone() {
            ModContractItem the_item = new ModContractItem();
            the_item.Type = this.Type;
            the_item.Name = this.Name;
            the_item.Check = this.Check;
            return the_item;
        }

        public void MarkupOut(XmlElement e_item) {
        }

        public void MarkupIn(XmlElement e_item) {
        }
    }

    // login

    public class DataNetLogin {

        public static int NameMinimum = 3;

        /// <summary>
        /// Returns true at the first character that is not a letter, a digit or one of - . _ @;
        /// char.IsLetter and char.IsDigit accept non-ASCII letters and digits, and an empty string
        /// counts as valid. Length is not checked here.
        /// </summary>
        public static bool NameInvalid(string p) {
            bool b_invalid = false;
            for(int i = 0, count = p.Length; i < count; i++) {
                char c = p[i];
                if (!(char.IsLetter(c) || char.IsDigit(c) || c == '-' || c == '.' || c == '_' || c == '@')) {
                    b_invalid = true;
                    break;
                }
            }
            return b_invalid;
        }

        /// <summary>
        /// Uses the same allowed characters as NameInvalid, so the same rules on empty and
        /// non-ASCII input hold.
        /// </summary>
        public static bool PassInvalid(string p) {
            bool b_invalid = false;
            for(int i = 0, count = p.Length; i < count; i++) {
                char c = p[i];
                if (!(char.IsLetter(c) || char.IsDigit(c) || c == '-' || c == '.' || c == '_' || c == '@')) {
                    b_invalid = true;
                    break;
                }
            }
            return b_invalid;
        }

        /// <summary>
        /// Scores 0 to 2 from length and how many classes appear (letters, digits, anything else).
        /// Length 8 or more gives 2; length 4 to 7 gives 2 with more than one class, else 1;
        /// shorter gives 1 with more than one class, else 0. Examples: "abc" 0, "a1" 1, "abcd" 1,
        /// "abc1" 2, "abcdefgh" 2.
        /// </summary>
        public static int PassRating(string p) {
            int rating = 0;
            bool b_letter = false;
            bool b_digit = false;
            bool b_other = false;
            int length = p.Length;
            for(int i = 0; i < length; i++) {
                char c = p[i];
                if (char.IsLetter(c)) {
                    b_letter = true;
                } else if (char.IsDigit(c)) {
                    b_digit = true;
                } else {
                    b_other = true;
                }
            }
            int type_count = 0;
            if (b_letter) {
                type_count++;
            }
            if (b_digit) {
                type_count++;
            }
            if (b_other) {
                type_count++;
            }
            if (length >= 4) {
                rating = 1;
                if (length >= 8) {
                    rating = 2;
                } else if (type_count > 1) {
                    rating = 2;
                }
            } else if (type_count > 1) {
                rating = 1;
            }
            return rating;
        }

    }

    /// <summary>
    /// Handles type strings of the form table.extension, where "*" in either half matches anything
    /// for that half.
    /// </summary>
    public class DataNetType {

        /// <summary>
        /// Split cuts at the first occurrence, so an extension may itself contain dots.
        /// </summary>
        public static string Delimeter = ".";

        public static string Global = "*";

        /// <summary>
        /// Each half matches if equal ignoring case or if either side is exactly "*". Example:
        /// "Orders.*" matches "orders.Line", but "*.A" does not match "B.C". Either argument
        /// without a dot makes Split throw.
        /// </summary>
        public static bool IsMatch(string this_type, string that_type) {
            string this_table = string.Empty;
            string this_extension = string.Empty;
            string that_table = string.Empty;
            string that_extension = string.Empty;
            DataNetType.Split(this_type, ref this_table, ref this_extension);
            DataNetType.Split(that_type, ref that_table, ref that_extension);
            bool b_match = false;
            if (string.Compare(this_table, that_table, true) == 0 || this_table == DataNetType.Global || that_table == DataNetType.Global) {
                if (string.Compare(this_extension, that_extension, true) == 0 || this_extension == DataNetType.Global || that_extension == DataNetType.Global) {
                    b_match = true;
                }
            }
            return b_match;
        }

        public static bool Compare(string this_type, string that_type) {
            return DataNetType.IsMatch(this_type, that_type);
        }

        /// <summary>
        /// No checks are made, so a table holding a dot does not round-trip: Join("a.b", "c") gives
        /// "a.b.c", which Split reads as table "a" and extension "b.c".
        /// </summary>
        public static string Join(string my_table, string my_extension) {
            return(my_table + DataNetType.Delimeter + my_extension);
        }

        /// <summary>
        /// Throws when there is no dot; empty halves are allowed, so ".x" yields table "" and
        /// extension "x".
        /// </summary>
        public static void Split(string the_type, ref string my_table, ref string my_extension) {
            int position = the_type.IndexOf(DataNetType.Delimeter);
            if (position == -1) {
                throw new Exception("DataNetType.Split - Invalid type \"" + the_type + "\" {Delimeter \"" + DataNetType.Delimeter + "\" not found}");
            }
            my_table = the_type.Substring(0, position);
            my_extension = the_type.Substring(position + 1);
        }

        public static string GetTable(string the_type) {
            string my_table = string.Empty;
            string my_extension = string.Empty;
            DataNetType.Split(the_type, ref my_table, ref my_extension);
            return my_table;
        }

        public static string GetExtension(string the_type) {
            string my_table = string.Empty;
            string my_extension = string.Empty;
            DataNetType.Split(the_type, ref my_table, ref my_extension);
            return my_extension;
        }

    }

    /// <summary>
    /// Handles barcode numbers of the form system-prefix-identity, with the identity zero-padded.
    /// </summary>
    public class DataNetBarcode {

        public static string Delimeter = "-";

        /// <summary>
        /// The identity text is left-padded with zeros to the_pad characters and never cut when
        /// longer; if it renders as "42", Join("A", "B", 42, 5) gives "A-B-00042". Split needs
        /// exactly three parts, so a hyphen in any part will not parse back.
        /// </summary>
        public static string Join(string the_system, string the_prefix, long the_identity, int the_pad) {
            return(the_system + DataNetBarcode.Delimeter + the_prefix + DataNetBarcode.Delimeter + MyConvert.ToString(the_identity).PadLeft(the_pad, '0'));
        }

        /// <summary>
        /// Requires exactly three hyphen-separated parts, trims each, and parses the identity as a
        /// long with the invariant culture. Every failure, including empty or null input, is
        /// rethrown as one exception naming the input; system and prefix may already be assigned
        /// when the identity parse fails.
        /// </summary>
        public static void Split(string the_number, ref string the_system, ref string the_prefix, ref long the_identity) {
            try {
                if (the_number.Length > 0) {
                    string[] the_array = the_number.Split(new string[] { DataNetBarcode.Delimeter }, StringSplitOptions.None);
                    if (the_array.Length == 3) {
                        // system
                        the_system = the_array[0].Trim();
                        // prefix
                        the_prefix = the_array[1].Trim();
                        // identity
                        try {
                            the_identity = long.Parse(the_array[2].Trim(), CultureInfo.InvariantCulture);
                        } catch(Exception err) {
                            throw new Exception("Cannot parse identity \"" + the_array[2] + "\" {" + err.Message + "}");
                        }
                    } else {
                        throw new Exception("Invalid format");
                    }
                } else {
                    throw new Exception("Empty");
                }
            } catch(Exception err) {
                throw new Exception("DataNetBarcode.Split - Cannot parse number \"" + the_number + "\" {" + err.Message + "}");
            }
        }

        /// <summary>
        /// System and prefix compare ignoring case while the identity compares as a number, so
        /// "A-B-007" matches "a-b-7"; an unparsable argument throws from Split.
        /// </summary>
        public static bool IsMatch(string a, string b) {
            bool b_match = false;
            string a_system = string.Empty;
            string a_prefix = string.Empty;
            long   a_identity = 0;
            DataNetBarcode.Split(a, ref a_system, ref a_prefix, ref a_identity);
            string b_system = string.Empty;
            string b_prefix = string.Empty;
            long   b_identity = 0;
            DataNetBarcode.Split(b, ref b_system, ref b_prefix, ref b_identity);
            if ((string.Compare(a_system, b_system, true) == 0) && (string.Compare(a_prefix, b_prefix, true) == 0) && (a_identity == b_identity)) {
                b_match = true;
            }
            return b_match;
        }

        /// <summary>
        /// Parses the whole number, so the call throws unless all three parts, including the
        /// identity, are valid.
        /// </summary>
        public static string GetSystem(string the_number) {
            string the_system = string.Empty;
            string the_prefix = string.Empty;
            long   the_identity = 0;
            DataNetBarcode.Split(the_number, ref the_system, ref the_prefix, ref the_identity);
            return(the_system);
        }

        /// <summary>
        /// Also validates the full number through Split and throws on any invalid part.
        /// </summary>
        public static string GetPrefix(string the_number) {
            string the_system = string.Empty;
            string the_prefix = string.Empty;
            long   the_identity = 0;
            DataNetBarcode.Split(the_number, ref the_system, ref the_prefix, ref the_identity);
            return(the_prefix);
        }

        /// <summary>
        /// Returns the parsed identity, so leading zeros from padding are gone; invalid input
        /// throws.
        /// </summary>
        public static long GetIdentity(string the_number) {
            string the_system = string.Empty;
            string the_prefix = string.Empty;
            long   the_identity = 0;
            DataNetBarcode.Split(the_number, ref the_system, ref the_prefix, ref the_identity);
            return(the_identity);
        }

    }

    /// <summary>
    /// Groups a barcode prefix with a table and extension name pair and two field names; the_type
    /// exposes the pair as one table.extension string.
    /// </summary>
    public class DataNetBarcodeField {

        public string the_prefix;

        public string name_table;

        public string name_extension;

        public string field_number;

        public string field_identity;

        public DataNetBarcodeField() {
            this.the_prefix = string.Empty;
            this.name_table = string.Empty;
            this.name_extension = string.Empty;
            this.field_number = string.Empty;
            this.field_identity = string.Empty;
        }

        public DataNetBarcodeField(string the_prefix, string name_table, string name_extension, string field_number, string field_identity) {
            this.the_prefix = the_prefix;
            this.name_table = name_table;
            this.name_extension = name_extension;
            this.field_number = field_number;
            this.field_identity = field_identity;
        }

        /// <summary>
        /// Reading joins the two names with a dot; writing splits at the first dot and throws when
        /// none is present.
        /// </summary>
        public string the_type {
            get {
                string t = DataNetType.Join(this.name_table, this.name_extension);
                return t;
            }
            set {
                DataNetType.Split(value, ref this.name_table, ref this.name_extension);
            }
        }

    }

    // alert hint

    public enum AlertHintFormat{
        Short,
        Long
    }

    // icon render

    public enum IconRender{
        Button,
        Highlight
    }

}
