namespace SollaRia.Tests { static class Dump {
 static string Tree(Xamarin.Forms.Element r, string ind) { var s = ""; foreach (var c in r.LogicalChildren) { s += ind + c.GetType().Name + (c is Xamarin.Forms.VisualElement v ? (v.IsVisible ? "" : " (hidden)") : "") + (c is Xamarin.Forms.Label l ? " '" + l.Text + "'" : "") + "\n" + Tree(c, ind + " "); } return s; }
 public static string Run(SollaRia.Host.Phone p) => Tree(p.CurrentPage, ""); } }
