/*
 * Builds JavaScript source strings that create, fill, locate, insert, remove and scroll to DOM
 * elements in a page. Each method returns a new string and no state is shared between calls. Some
 * fragments declare a page variable that later fragments use by name, so callers join them in
 * order, for example CreateDiv("d", ...) followed by InsertElementToBody("d"). Fragments that call
 * setNewMessageEle or setNewMessageEleNull need those functions defined in the page.
 */
namespace WebChartLibrary.Template
{
    using System.Text;

    public static class JSTextHelper
    {
        /// <summary>
        /// Declares varName as a new, unattached div and sets its innerHTML. elementContent goes
        /// verbatim between double quotes, so it must not contain unescaped double quotes or line
        /// breaks.
        /// </summary>
        public static string CreateDiv(string varName, string elementContent)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"var {0} = document.createElement('div');", varName);
            jsTextBuilder.AppendFormat(@"{0}.innerHTML=""{1}"";", varName, elementContent);
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// Runs only when no element with anchorId exists. It then creates an anchor with that id,
        /// inserts it into body before the element held in objName, and passes it to
        /// setNewMessageEle. Because of the id check, repeating the fragment adds no second anchor.
        /// objName must hold a direct child of body.
        /// </summary>
        public static string CreateAnchorBeforeElement(string objName, string anchorId)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"var newOkElement = document.getElementById('{0}');", anchorId);
            // The doubled braces render as single braces, because AppendFormat reads single braces
            // as placeholders; the empty then-branch leaves all the work to else.
            jsTextBuilder.AppendFormat(@"if(newOkElement){{}}else{{var okToInsert = document.createElement('a');");
            jsTextBuilder.AppendFormat(@"okToInsert.id='{1}';document.body.insertBefore(okToInsert,{0});setNewMessageEle(okToInsert);", objName, anchorId);
            // Closes the else block opened above.
            jsTextBuilder.AppendFormat(@"}}");
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// Both checks make the fragment do nothing when the id is absent or the element has no
        /// parent.
        /// </summary>
        public static string RemoveElement(string id)
        {
            StringBuilder jsText = new StringBuilder();
            jsText.AppendFormat(@"var removeElement = document.getElementById('{0}');", id);
            jsText.AppendFormat(@"if(removeElement){{");
            jsText.AppendFormat(@"     var parentElement = removeElement.parentNode;");
            jsText.AppendFormat(@"     if(parentElement){{parentElement.removeChild(removeElement);}}");
            jsText.AppendFormat(@"}}");
            return jsText.ToString();
        }

        /// <summary>
        /// Setting the hash to the id makes the browser scroll to that element; ScrollView(string)
        /// emits the same text.
        /// </summary>
        static public string LocationElement(string id)
        {
            StringBuilder jsText = new StringBuilder();
            jsText.AppendFormat(@"location.href='#{0}';", id);
            return jsText.ToString();
        }

        /// <summary>
        /// isCreate is true only when the else branch is emitted. For ("d","msg","hi",true) the
        /// output is var d = document.getElementById('msg');if(d){d.innerHTML="hi";}else{var d =
        /// document.createElement('div');d.innerHTML="hi";}. The div made in else is not attached,
        /// so a later insert fragment must place it.
        /// </summary>
        public static string ReviseElement(string varName, string elementId, string elementContent, bool bCreate, out bool isCreate)
        {
            isCreate = false;
            StringBuilder jsTextBuilder = new StringBuilder();
            // Placeholders are swapped: {1} is varName and {0} is elementId.
            jsTextBuilder.AppendFormat(@"var {1} = document.getElementById('{0}');", elementId, varName);
            jsTextBuilder.AppendFormat(@"if({0})", varName);
            jsTextBuilder.Append(@"{");
            jsTextBuilder.AppendFormat(@"{0}.innerHTML=""{1}"";", varName, elementContent);
            jsTextBuilder.Append(@"}");
            if (bCreate)
            {
                isCreate = true;
                jsTextBuilder.AppendFormat(@"else{{");
                jsTextBuilder.AppendFormat(@"var {0} = document.createElement('div');", varName);
                jsTextBuilder.AppendFormat(@"{0}.innerHTML=""{1}"";", varName, elementContent);
                jsTextBuilder.Append(@"}");
            }
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// The element found by elementId must be a direct child of body to serve as the
        /// insertBefore reference.
        /// </summary>
        static public string InsertToElementForId(string elementId, string insertVarName, bool bInsertBefore = true)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"var messageElement = document.getElementById('{0}');", elementId);
            jsTextBuilder.Append(@"if(messageElement){");
            if (bInsertBefore)
            {
                jsTextBuilder.AppendFormat(@"document.body.insertBefore({0},messageElement);", insertVarName);
            }
            else
            {
                jsTextBuilder.AppendFormat(@"document.body.insertAfter({0},messageElement);", insertVarName);
            }
            jsTextBuilder.Append(@"}");
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// varName holds the reference node and insertVarName the node being placed.
        /// </summary>
        static public string InsertToElementForVar(string varName, string insertVarName, bool bInsertBefore = true)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"if({0})", varName);
            jsTextBuilder.Append(@"{");
            if (bInsertBefore)
            {
                jsTextBuilder.AppendFormat(@"document.body.insertBefore({0},{1});", insertVarName, varName);
            }
            else
            {
                jsTextBuilder.AppendFormat(@"document.body.insertAfter({0},{1});", insertVarName, varName);
            }
            jsTextBuilder.Append(@"} ");
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// firstChild may be a text node; when body is empty, nothing is inserted.
        /// </summary>
        static public string InsertElementToFirstChild(string insertVarName)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.Append(@"var firseElement = document.body.firstChild;");
            jsTextBuilder.Append(@"if(firseElement){");
            jsTextBuilder.AppendFormat(@"document.body.insertBefore({0},firseElement);", insertVarName);
            jsTextBuilder.Append(@"}");
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// Because var is hoisted, varParName still exists but stays undefined when the element is
        /// missing.
        /// </summary>
        public static string GetParentElement(string elementId, string varParName)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"var messageElement = document.getElementById('{0}');", elementId);
            jsTextBuilder.Append(@"if(messageElement){");
            jsTextBuilder.AppendFormat(@" var {0} = messageElement.parentNode;", varParName);
            jsTextBuilder.Append(@"}");
            return jsTextBuilder.ToString();
        }

        static public string InsertElementToBody(string varName)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"document.body.appendChild({0});", varName);
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// x and y are inserted as raw expressions, e.g. ("0","200") gives window.scrollTo(0,200).
        /// </summary>
        static public string ScrollView(string x, string y) {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"window.scrollTo({0},{1})", x, y);
            return jsTextBuilder.ToString();
        }

        static public string ScrollView(string elementId)
        {
            StringBuilder jsText = new StringBuilder();
            jsText.AppendFormat(@"location.href='#{0}';", elementId);
            return jsText.ToString();
        }

        /// <summary>
        /// Removes all body content, including elements that earlier fragments added.
        /// </summary>
        static public string ClearHtmlContent()
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.Append(@"document.body.innerHTML="""";");
            return jsTextBuilder.ToString();
        }

        /// <summary>
        /// zoom is inserted unquoted, so "1.5" yields zoom=1.5.
        /// </summary>
        static public string ChangeZoom(string zoom)
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.AppendFormat(@"document.body.style.zoom={0};", zoom);
            return jsTextBuilder.ToString();
        }

        static public string setNewMessageEleNull()
        {
            StringBuilder jsTextBuilder = new StringBuilder();
            jsTextBuilder.Append(@"setNewMessageEleNull();");
            return jsTextBuilder.ToString();
        }
    }
}
