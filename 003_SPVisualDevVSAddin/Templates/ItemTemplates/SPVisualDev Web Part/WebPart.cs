/*
 * Item template of a web part that renders its title as a literal; the $-delimited tokens are
 * replaced when the item is added.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace $rootnamespace$
{
    public class $safeitemrootname$ : System.Web.UI.WebControls.WebParts.WebPart
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            this.Controls.Add(new LiteralControl(this.Title));
        }
    }
}
