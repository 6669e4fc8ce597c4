/*
 * Builds two lookup tables, once per process, between bracketed face tags such as "[微笑]" and PNG
 * files under the executable's Images\GardaViaNew folder. The static constructor fills DicFace1
 * with tag-to-file-path entries. It fills DicFace1Ex with the reverse, keyed by the Uri string of
 * that same path, so text can become an image and an image source can turn back into its tag. The
 * runtime runs the constructor before any static member is first used, so callers just read the
 * public readonly fields and call nothing to set them up. A third table, DicFace1Tip, is created
 * alongside the other two and left empty here.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DrariBex.Common
{

    /// <summary>
    /// Holds only static state. The readonly modifier fixes which dictionary objects the fields
    /// point to, but not their contents, so any code holding a field can add or remove faces for
    /// the whole process.
    /// </summary>
    public class GardaViaNewFaceDictionary
    {
        /// <summary>
        /// emoji表情，v1
        /// </summary>
        static GardaViaNewFaceDictionary()
        {
            // Maps tag text, brackets included, to a plain file-system path. The default string
            // comparer is ordinal and case-sensitive, so a lookup must match a key exactly, down
            // to the brackets and letter case.
            DicFace1 = new Dictionary<string, string>();
            // Reverse table keyed by Uri strings rather than raw paths. A lookup must build its
            // key the same way, with new Uri(path, UriKind.RelativeOrAbsolute).ToString(), or it
            // will miss even when the file is the same.
            DicFace1Ex = new Dictionary<string, string>();
            // Allocated here with the other two, so reading this field gives an empty dictionary
            // rather than null.
            DicFace1Tip = new Dictionary<string, string>();
            // StartupPath is the folder holding the running executable, without a trailing
            // separator, which is why every literal path below starts with a backslash. Images are
            // therefore found next to the install, whatever the current working directory is.
            string basePath = System.Windows.Forms.Application.StartupPath;

            #region 文本对应图片地址

            // Faces are registered in blocks: ten tag-to-path entries, then the same paths in
            // reverse. The three-digit file prefix, f001 up to f089, follows the order of
            // addition. Dictionary.Add throws on a duplicate key, and an exception in a static
            // constructor leaves the type unusable for the rest of the process, so one repeated
            // tag or path breaks every later access to this class.
            DicFace1.Add("[微笑]", basePath + @"\Images\GardaViaNew\f001微笑.png");
            DicFace1.Add("[撇嘴]", basePath + @"\Images\GardaViaNew\f002撇嘴.png");
            // Tags vary in length from one character, as here, to three, as in "[糗大了]" further
            // down, so text scanning for tags cannot assume a fixed width between the brackets.
            DicFace1.Add("[色]", basePath + @"\Images\GardaViaNew\f003色.png");
            DicFace1.Add("[发呆]", basePath + @"\Images\GardaViaNew\f004发呆.png");
            DicFace1.Add("[得意]", basePath + @"\Images\GardaViaNew\f005得意.png");
            DicFace1.Add("[流泪]", basePath + @"\Images\GardaViaNew\f006流泪.png");
            DicFace1.Add("[害羞]", basePath + @"\Images\GardaViaNew\f007害羞.png");
            DicFace1.Add("[闭嘴]", basePath + @"\Images\GardaViaNew\f008闭嘴.png");
            DicFace1.Add("[睡]", basePath + @"\Images\GardaViaNew\f009睡.png");
            DicFace1.Add("[大哭]", basePath + @"\Images\GardaViaNew\f010大哭.png");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f001微笑.png", UriKind.RelativeOrAbsolute).ToString(), "[微笑]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f002撇嘴.png", UriKind.RelativeOrAbsolute).ToString(), "[撇嘴]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f003色.png", UriKind.RelativeOrAbsolute).ToString(), "[色]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f004发呆.png", UriKind.RelativeOrAbsolute).ToString(), "[发呆]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f005得意.png", UriKind.RelativeOrAbsolute).ToString(), "[得意]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f006流泪.png", UriKind.RelativeOrAbsolute).ToString(), "[流泪]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f007害羞.png", UriKind.RelativeOrAbsolute).ToString(), "[害羞]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f008闭嘴.png", UriKind.RelativeOrAbsolute).ToString(), "[闭嘴]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f009睡.png", UriKind.RelativeOrAbsolute).ToString(), "[睡]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f010大哭.png", UriKind.RelativeOrAbsolute).ToString(), "[大哭]");

            // Second block, f011 to f020, follows the same pattern and brings each table to twenty
            // entries once its reverse half below is added.
            DicFace1.Add("[尴尬]", basePath + @"\Images\GardaViaNew\f011尴尬.png");
            DicFace1.Add("[发怒]", basePath + @"\Images\GardaViaNew\f012发怒.png");
            DicFace1.Add("[调皮]", basePath + @"\Images\GardaViaNew\f013调皮.png");
            DicFace1.Add("[呲牙]", basePath + @"\Images\GardaViaNew\f014呲牙.png");
            DicFace1.Add("[惊讶]", basePath + @"\Images\GardaViaNew\f015惊讶.png");
            DicFace1.Add("[难过]", basePath + @"\Images\GardaViaNew\f016难过.png");
            DicFace1.Add("[酷]", basePath + @"\Images\GardaViaNew\f017酷.png");
            DicFace1.Add("[冷汗]", basePath + @"\Images\GardaViaNew\f018冷汗.png");
            DicFace1.Add("[抓狂]", basePath + @"\Images\GardaViaNew\f019抓狂.png");
            DicFace1.Add("[吐]", basePath + @"\Images\GardaViaNew\f020吐.png");
            // The reverse keys repeat the literal paths from the forward block just above. A
            // renamed file must be changed in both places, or a tag will still resolve to an image
            // that no longer maps back to it.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f011尴尬.png", UriKind.RelativeOrAbsolute).ToString(), "[尴尬]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f012发怒.png", UriKind.RelativeOrAbsolute).ToString(), "[发怒]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f013调皮.png", UriKind.RelativeOrAbsolute).ToString(), "[调皮]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f014呲牙.png", UriKind.RelativeOrAbsolute).ToString(), "[呲牙]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f015惊讶.png", UriKind.RelativeOrAbsolute).ToString(), "[惊讶]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f016难过.png", UriKind.RelativeOrAbsolute).ToString(), "[难过]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f017酷.png", UriKind.RelativeOrAbsolute).ToString(), "[酷]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f018冷汗.png", UriKind.RelativeOrAbsolute).ToString(), "[冷汗]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f019抓狂.png", UriKind.RelativeOrAbsolute).ToString(), "[抓狂]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f020吐.png", UriKind.RelativeOrAbsolute).ToString(), "[吐]");

            // Third block, f021 to f030; after it and its reverse half, each table holds thirty
            // entries.
            DicFace1.Add("[偷笑]", basePath + @"\Images\GardaViaNew\f021偷笑.png");
            DicFace1.Add("[愉快]", basePath + @"\Images\GardaViaNew\f022愉快.png");
            DicFace1.Add("[白眼]", basePath + @"\Images\GardaViaNew\f023白眼.png");
            DicFace1.Add("[傲慢]", basePath + @"\Images\GardaViaNew\f024傲慢.png");
            DicFace1.Add("[饿]", basePath + @"\Images\GardaViaNew\f025饿.png");
            DicFace1.Add("[困]", basePath + @"\Images\GardaViaNew\f026困.png");
            DicFace1.Add("[惊恐]", basePath + @"\Images\GardaViaNew\f027惊恐.png");
            DicFace1.Add("[流汗]", basePath + @"\Images\GardaViaNew\f028流汗.png");
            DicFace1.Add("[憨笑]", basePath + @"\Images\GardaViaNew\f029憨笑.png");
            DicFace1.Add("[大兵]", basePath + @"\Images\GardaViaNew\f030大兵.png");
            // Each reverse value is the same bracketed tag used as a forward key, so a path found
            // here can be fed straight back into DicFace1.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f021偷笑.png", UriKind.RelativeOrAbsolute).ToString(), "[偷笑]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f022愉快.png", UriKind.RelativeOrAbsolute).ToString(), "[愉快]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f023白眼.png", UriKind.RelativeOrAbsolute).ToString(), "[白眼]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f024傲慢.png", UriKind.RelativeOrAbsolute).ToString(), "[傲慢]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f025饿.png", UriKind.RelativeOrAbsolute).ToString(), "[饿]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f026困.png", UriKind.RelativeOrAbsolute).ToString(), "[困]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f027惊恐.png", UriKind.RelativeOrAbsolute).ToString(), "[惊恐]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f028流汗.png", UriKind.RelativeOrAbsolute).ToString(), "[流汗]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f029憨笑.png", UriKind.RelativeOrAbsolute).ToString(), "[憨笑]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f030大兵.png", UriKind.RelativeOrAbsolute).ToString(), "[大兵]");

            // Fourth block, f031 to f040, again ten tags in file-number order.
            DicFace1.Add("[奋斗]", basePath + @"\Images\GardaViaNew\f031奋斗.png");
            DicFace1.Add("[咒骂]", basePath + @"\Images\GardaViaNew\f032咒骂.png");
            DicFace1.Add("[疑问]", basePath + @"\Images\GardaViaNew\f033疑问.png");
            DicFace1.Add("[安静]", basePath + @"\Images\GardaViaNew\f034安静.png");
            DicFace1.Add("[晕]", basePath + @"\Images\GardaViaNew\f035晕.png");
            DicFace1.Add("[疯了]", basePath + @"\Images\GardaViaNew\f036疯了.png");
            DicFace1.Add("[衰]", basePath + @"\Images\GardaViaNew\f037衰.png");
            DicFace1.Add("[骷髅]", basePath + @"\Images\GardaViaNew\f038骷髅.png");
            DicFace1.Add("[敲头]", basePath + @"\Images\GardaViaNew\f039敲头.png");
            DicFace1.Add("[再见]", basePath + @"\Images\GardaViaNew\f040再见.png");
            // The Uri is rebuilt from a new string for each entry, so keys depend only on basePath
            // and the literal, not on any earlier Uri.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f031奋斗.png", UriKind.RelativeOrAbsolute).ToString(), "[奋斗]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f032咒骂.png", UriKind.RelativeOrAbsolute).ToString(), "[咒骂]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f033疑问.png", UriKind.RelativeOrAbsolute).ToString(), "[疑问]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f034安静.png", UriKind.RelativeOrAbsolute).ToString(), "[安静]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f035晕.png", UriKind.RelativeOrAbsolute).ToString(), "[晕]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f036疯了.png", UriKind.RelativeOrAbsolute).ToString(), "[疯了]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f037衰.png", UriKind.RelativeOrAbsolute).ToString(), "[衰]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f038骷髅.png", UriKind.RelativeOrAbsolute).ToString(), "[骷髅]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f039敲头.png", UriKind.RelativeOrAbsolute).ToString(), "[敲头]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f040再见.png", UriKind.RelativeOrAbsolute).ToString(), "[再见]");

            // Fifth block, f041 to f050. It holds two of the longest tags, "[糗大了]" and the pair
            // "[左哼哼]"/"[右哼哼]", which differ only in their first character and are separate keys.
            DicFace1.Add("[擦汗]", basePath + @"\Images\GardaViaNew\f041擦汗.png");
            DicFace1.Add("[抠鼻]", basePath + @"\Images\GardaViaNew\f042抠鼻.png");
            DicFace1.Add("[鼓掌]", basePath + @"\Images\GardaViaNew\f043鼓掌.png");
            DicFace1.Add("[糗大了]", basePath + @"\Images\GardaViaNew\f044糗大了.png");
            DicFace1.Add("[坏笑]", basePath + @"\Images\GardaViaNew\f045坏笑.png");
            DicFace1.Add("[左哼哼]", basePath + @"\Images\GardaViaNew\f046左哼哼.png");
            DicFace1.Add("[右哼哼]", basePath + @"\Images\GardaViaNew\f047右哼哼.png");
            DicFace1.Add("[哈欠]", basePath + @"\Images\GardaViaNew\f048哈欠.png");
            DicFace1.Add("[鄙视]", basePath + @"\Images\GardaViaNew\f049鄙视.png");
            DicFace1.Add("[委屈]", basePath + @"\Images\GardaViaNew\f050委屈.png");
            // Reverse half of the fifth block. Non-ASCII file names pass through Uri unchanged in
            // the string form used as the key, so these keys contain the same Chinese characters
            // as the forward paths.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f041擦汗.png", UriKind.RelativeOrAbsolute).ToString(), "[擦汗]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f042抠鼻.png", UriKind.RelativeOrAbsolute).ToString(), "[抠鼻]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f043鼓掌.png", UriKind.RelativeOrAbsolute).ToString(), "[鼓掌]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f044糗大了.png", UriKind.RelativeOrAbsolute).ToString(), "[糗大了]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f045坏笑.png", UriKind.RelativeOrAbsolute).ToString(), "[坏笑]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f046左哼哼.png", UriKind.RelativeOrAbsolute).ToString(), "[左哼哼]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f047右哼哼.png", UriKind.RelativeOrAbsolute).ToString(), "[右哼哼]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f048哈欠.png", UriKind.RelativeOrAbsolute).ToString(), "[哈欠]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f049鄙视.png", UriKind.RelativeOrAbsolute).ToString(), "[鄙视]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f050委屈.png", UriKind.RelativeOrAbsolute).ToString(), "[委屈]");

            // Sixth block, f051 to f060. From here on, tags also name objects and food, not only
            // expressions, but they are stored the same way.
            DicFace1.Add("[快哭了]", basePath + @"\Images\GardaViaNew\f051快哭了.png");
            DicFace1.Add("[奸笑]", basePath + @"\Images\GardaViaNew\f052奸笑.png");
            DicFace1.Add("[亲亲]", basePath + @"\Images\GardaViaNew\f053亲亲.png");
            DicFace1.Add("[吓]", basePath + @"\Images\GardaViaNew\f054吓.png");
            DicFace1.Add("[可怜]", basePath + @"\Images\GardaViaNew\f055可怜.png");
            DicFace1.Add("[菜刀]", basePath + @"\Images\GardaViaNew\f056菜刀.png");
            DicFace1.Add("[西瓜]", basePath + @"\Images\GardaViaNew\f057西瓜.png");
            DicFace1.Add("[啤酒]", basePath + @"\Images\GardaViaNew\f058啤酒.png");
            DicFace1.Add("[篮球]", basePath + @"\Images\GardaViaNew\f059篮球.png");
            DicFace1.Add("[乒乓球]", basePath + @"\Images\GardaViaNew\f060乒乓球.png");
            // Reverse half of the sixth block; after it, both tables hold sixty entries.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f051快哭了.png", UriKind.RelativeOrAbsolute).ToString(), "[快哭了]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f052奸笑.png", UriKind.RelativeOrAbsolute).ToString(), "[奸笑]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f053亲亲.png", UriKind.RelativeOrAbsolute).ToString(), "[亲亲]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f054吓.png", UriKind.RelativeOrAbsolute).ToString(), "[吓]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f055可怜.png", UriKind.RelativeOrAbsolute).ToString(), "[可怜]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f056菜刀.png", UriKind.RelativeOrAbsolute).ToString(), "[菜刀]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f057西瓜.png", UriKind.RelativeOrAbsolute).ToString(), "[西瓜]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f058啤酒.png", UriKind.RelativeOrAbsolute).ToString(), "[啤酒]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f059篮球.png", UriKind.RelativeOrAbsolute).ToString(), "[篮球]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f060乒乓球.png", UriKind.RelativeOrAbsolute).ToString(), "[乒乓球]");

            // Seventh block, f061 to f070.
            DicFace1.Add("[咖啡]", basePath + @"\Images\GardaViaNew\f061咖啡.png");
            DicFace1.Add("[饭]", basePath + @"\Images\GardaViaNew\f062饭.png");
            DicFace1.Add("[猪]", basePath + @"\Images\GardaViaNew\f063猪.png");
            DicFace1.Add("[鲜花]", basePath + @"\Images\GardaViaNew\f064鲜花.png");
            DicFace1.Add("[枯萎]", basePath + @"\Images\GardaViaNew\f065枯萎.png");
            DicFace1.Add("[爱心]", basePath + @"\Images\GardaViaNew\f066爱心.png");
            DicFace1.Add("[心碎]", basePath + @"\Images\GardaViaNew\f067心碎.png");
            DicFace1.Add("[蛋糕]", basePath + @"\Images\GardaViaNew\f068蛋糕.png");
            DicFace1.Add("[闪电]", basePath + @"\Images\GardaViaNew\f069闪电.png");
            DicFace1.Add("[地雷]", basePath + @"\Images\GardaViaNew\f070地雷.png");
            // Reverse half of the seventh block; the Add order here matches the forward order
            // above, though Dictionary lookups do not depend on it.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f061咖啡.png", UriKind.RelativeOrAbsolute).ToString(), "[咖啡]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f062饭.png", UriKind.RelativeOrAbsolute).ToString(), "[饭]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f063猪.png", UriKind.RelativeOrAbsolute).ToString(), "[猪]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f064鲜花.png", UriKind.RelativeOrAbsolute).ToString(), "[鲜花]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f065枯萎.png", UriKind.RelativeOrAbsolute).ToString(), "[枯萎]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f066爱心.png", UriKind.RelativeOrAbsolute).ToString(), "[爱心]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f067心碎.png", UriKind.RelativeOrAbsolute).ToString(), "[心碎]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f068蛋糕.png", UriKind.RelativeOrAbsolute).ToString(), "[蛋糕]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f069闪电.png", UriKind.RelativeOrAbsolute).ToString(), "[闪电]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f070地雷.png", UriKind.RelativeOrAbsolute).ToString(), "[地雷]");

            // Eighth block, f071 to f080. "[刀]" here and "[菜刀]" earlier are distinct keys, so a
            // scanner matching whole bracketed tags keeps them apart.
            DicFace1.Add("[刀]", basePath + @"\Images\GardaViaNew\f071刀.png");
            DicFace1.Add("[足球]", basePath + @"\Images\GardaViaNew\f072足球.png");
            DicFace1.Add("[瓢虫]", basePath + @"\Images\GardaViaNew\f073瓢虫.png");
            DicFace1.Add("[便便]", basePath + @"\Images\GardaViaNew\f074便便.png");
            DicFace1.Add("[月亮]", basePath + @"\Images\GardaViaNew\f075月亮.png");
            DicFace1.Add("[太阳]", basePath + @"\Images\GardaViaNew\f076太阳.png");
            DicFace1.Add("[礼物]", basePath + @"\Images\GardaViaNew\f077礼物.png");
            DicFace1.Add("[抱抱]", basePath + @"\Images\GardaViaNew\f078抱抱.png");
            DicFace1.Add("[强]", basePath + @"\Images\GardaViaNew\f079强.png");
            DicFace1.Add("[弱]", basePath + @"\Images\GardaViaNew\f080弱.png");
            // Reverse half of the eighth block; each table now holds eighty entries.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f071刀.png", UriKind.RelativeOrAbsolute).ToString(), "[刀]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f072足球.png", UriKind.RelativeOrAbsolute).ToString(), "[足球]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f073瓢虫.png", UriKind.RelativeOrAbsolute).ToString(), "[瓢虫]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f074便便.png", UriKind.RelativeOrAbsolute).ToString(), "[便便]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f075月亮.png", UriKind.RelativeOrAbsolute).ToString(), "[月亮]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f076太阳.png", UriKind.RelativeOrAbsolute).ToString(), "[太阳]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f077礼物.png", UriKind.RelativeOrAbsolute).ToString(), "[礼物]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f078抱抱.png", UriKind.RelativeOrAbsolute).ToString(), "[抱抱]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f079强.png", UriKind.RelativeOrAbsolute).ToString(), "[强]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f080弱.png", UriKind.RelativeOrAbsolute).ToString(), "[弱]");

            // Last block, f081 to f089, holds only nine faces, so each table ends with eighty-nine
            // entries.
            DicFace1.Add("[握手]", basePath + @"\Images\GardaViaNew\f081握手.png");
            DicFace1.Add("[胜利]", basePath + @"\Images\GardaViaNew\f082胜利.png");
            DicFace1.Add("[抱拳]", basePath + @"\Images\GardaViaNew\f083抱拳.png");
            DicFace1.Add("[勾引]", basePath + @"\Images\GardaViaNew\f084勾引.png");
            DicFace1.Add("[握拳]", basePath + @"\Images\GardaViaNew\f085握拳.png");
            DicFace1.Add("[差劲]", basePath + @"\Images\GardaViaNew\f086差劲.png");
            DicFace1.Add("[爱你]", basePath + @"\Images\GardaViaNew\f087爱你.png");
            // "[NO]" and "[OK]" are the only ASCII tags. With the case-sensitive default comparer,
            // only this exact upper-case spelling finds them.
            DicFace1.Add("[NO]", basePath + @"\Images\GardaViaNew\f088NO.png");
            DicFace1.Add("[OK]", basePath + @"\Images\GardaViaNew\f089OK.png");
            // Reverse half of the final block, in the same order as the nine forward entries
            // above.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f081握手.png", UriKind.RelativeOrAbsolute).ToString(), "[握手]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f082胜利.png", UriKind.RelativeOrAbsolute).ToString(), "[胜利]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f083抱拳.png", UriKind.RelativeOrAbsolute).ToString(), "[抱拳]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f084勾引.png", UriKind.RelativeOrAbsolute).ToString(), "[勾引]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f085握拳.png", UriKind.RelativeOrAbsolute).ToString(), "[握拳]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f086差劲.png", UriKind.RelativeOrAbsolute).ToString(), "[差劲]");
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f087爱你.png", UriKind.RelativeOrAbsolute).ToString(), "[爱你]");
            // The file names f088NO.png and f089OK.png keep the Latin letters of their tags, so
            // their Uri keys stay in that same letter case.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f088NO.png", UriKind.RelativeOrAbsolute).ToString(), "[NO]");
            // Final entry. Adding a face means picking a tag and a file not used above, then
            // adding it to both tables with the identical path literal, so the two directions stay
            // in step.
            DicFace1Ex.Add(new Uri(basePath + @"\Images\GardaViaNew\f089OK.png", UriKind.RelativeOrAbsolute).ToString(), "[OK]");
            #endregion
        }

        /// <summary>
        /// 表情Face V1 字典
        /// </summary>
        public static readonly Dictionary<string, string> DicFace1;
        /// <summary>
        /// 表情Face V1 字典 反向
        /// </summary>
        public static readonly Dictionary<string, string> DicFace1Ex;

        /// <summary>
        ///  表情Face V1 字典 提示
        /// </summary>
        public static readonly Dictionary<string, string> DicFace1Tip;

    }

 
}
