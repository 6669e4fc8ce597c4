/*
 * Supplies Chinese text for Telerik control strings: the font properties dialog, the color
 * selector, dialog buttons and GridView filter labels. Telerik controls ask the manager for each
 * string by key. This override returns a fixed Chinese string for each key it knows and sends
 * every other key to the base manager. Adding a translation means adding one more case.
 */
using Telerik.Windows.Controls;

namespace DrariBex.Common.Localization
{
    /// <summary>
    /// Holds no state; all of its behaviour is in the single override below.
    /// </summary>
    public class CustomLocalizationManager : LocalizationManager
    {
        /// <summary>
        /// Matching uses exact string comparison, so a key that differs only in letter case is not
        /// translated here. For example, "ok" falls through to the base, while "Ok" returns the
        /// Chinese confirm label.
        /// </summary>
        public override string GetStringOverride(string key)
        {
            switch (key)
            {
                // Labels for the font properties dialog: its header, the font, style, size and
                // color fields, and the effect checkboxes.
                case "Documents_FontPropertiesDialog_Header":
                    return "字体设置";
                case "Documents_FontPropertiesDialog_Font":
                    return "字体";
                case "Documents_FontPropertiesDialog_FontStyle":
                    return "样式";
                case "Documents_FontPropertiesDialog_Size":
                    return "大小";
                case "Documents_FontPropertiesDialog_FontColor":
                    return "字体颜色";
                // Color selector headers. Two keys, ColorSelectorAutomaticColorText and
                // Documents_ColorSelector_Automatic, map to the same word, so both automatic-color
                // options read alike.
                case "ColorSelectorStandardPaletteHeaderText":
                    return "标准调色板";
                case "ColorSelectorMainPaletteHeaderText":
                    return "主调色板";
                case "ColorSelectorAutomaticColorText":
                    return "自动";
                case "ColorSelectorRecentColorsHeaderText":
                    return "最近使用";
                case "Documents_ColorSelector_Transparent":
                    return "透明";
                case "Documents_FontPropertiesDialog_Effects":
                    return "效果";
                case "Documents_FontPropertiesDialog_Effects_Strikethrough":
                    return "删除线";
                case "Documents_FontPropertiesDialog_HighlightColor":
                    return "突出显示的颜色";
                case "Documents_FontPropertiesDialog_Effects_Subscript":
                    return "下标";
                case "Documents_FontPropertiesDialog_Effects_Superscript":
                    return "上标";
                // Underline style names for the font dialog, ranging from a plain line to the
                // dot-dot-dash line.
                case "Documents_FontPropertiesDialog_UnderlineStyles":
                    return "下划线样式";
                case "Documents_FontPropertiesDialog_UnderlineStyles_Line":
                    return "直线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_DoubleLine":
                    return "重叠线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_ThickLine":
                    return "粗线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_Wave":
                    return "波浪线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_DottedLine":
                    return "虚线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_DashedLine":
                    return "短划线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_DotDashedLine":
                    return "点-短划线";
                case "Documents_FontPropertiesDialog_UnderlineStyles_DotDotDashedLine":
                    return "点-点-短划线";
                // Generic dialog buttons: reset all, OK and Cancel. These keys are not specific to
                // one control, so every Telerik dialog that asks for them gets these words.
                case "ResetAll":
                    return "恢复默认";
                case "Ok":
                    return "确定";
                case "Cancel":
                    return "取消";
                case "Documents_FontPropertiesDialog_FontStyles_Regular":
                    return "标准";
                case "Documents_FontPropertiesDialog_FontStyles_Italic":
                    return "斜体";
                case "Documents_FontPropertiesDialog_FontStyles_Bold":
                    return "粗体";
                case "Documents_FontPropertiesDialog_FontStyles_BoldItalic":
                    return "粗斜体";
                case "Documents_ColorSelector_Automatic":
                    return "自动";
                // GridView filter menu text: clear and filter actions, the boolean and And/Or
                // operators, and the comparison operators.
                case "GridViewClearFilter":
                    return "清除";
                case "GridViewFilter":
                    return "过滤";
                case "GridViewFilterIsTrue":
                    return "真";
                case "GridViewFilterIsFalse":
                    return "假";
                case "GridViewFilterAnd":
                    return "并且";
                case "GridViewFilterOr":
                    return "或者";
                case "GridViewFilterContains":
                    return "包含";
                case "GridViewFilterEndsWith":
                    return "结束于";
                case "GridViewFilterIsContainedIn":
                    return "包含于";
                case "GridViewFilterIsEqualTo":
                    return "等于";
                case "GridViewFilterIsGreaterThan":
                    return "大于";
                case "GridViewFilterIsGreaterThanOrEqualTo":
                    return "大于等于";
                case "GridViewFilterIsLessThan":
                    return "小于";
                case "GridViewFilterIsLessThanOrEqualTo":
                    return "小于等于";
                case "GridViewFilterIsNotEqualTo":
                    return "不等于";
                case "GridViewFilterSelectAll":
                    return "全选";
                case "GridViewFilterMatchCase":
                    return "大小写匹配";
                case "GridViewFilterShowRowsWithValueThat":
                    return "当前显示行-值匹配";
                case "GridViewFilterStartsWith":
                    return "开始于";
                case "GridViewFilterIsNotContainedIn":
                    return "不包含于";
                case "GridViewFilterDoesNotContain":
                    return "不包含";
                // Null and empty tests are separate pairs. IsNull and IsNotNull read as invalid or
                // valid, while IsEmpty and IsNotEmpty read as empty or non-empty. The
                // distinct-value entries label the null and empty-string items in the value list.
                case "GridViewFilterIsNull":
                    return "值无效";
                case "GridViewFilterIsNotNull":
                    return "值有效";
                case "GridViewFilterDistinctValueNull":
                    return "特定值无效";
                case "GridViewFilterDistinctValueStringEmpty":
                    return "特定值为字符串空值";
                case "GridViewFilterIsEmpty":
                    return "值为空";
                case "GridViewFilterIsNotEmpty":
                    return "值非空";

                // Any key without a case goes to the base manager, and so does a null key, because
                // a null string matches no case label.
                default: return base.GetStringOverride(key);
            }
        }
    }
}
