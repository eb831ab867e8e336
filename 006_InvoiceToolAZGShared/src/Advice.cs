using System.Collections.Generic;

namespace PrisaRel
{
    /// <summary>
    /// One situation worth telling the user about, with the ways to resolve it.
    ///
    /// Nobody else can know which fields, pages and actions exist in the
    /// storage panel — [PrisaRel] is shared and knows none of them. So the
    /// two things that differ per screen, the jump target and the actions,
    /// travel inside the record instead of being guessed at on the receiving
    /// end. The receiving end is then a dumb switch that keeps no list of the
    /// situations it knows about.
    ///
    /// <b>German</b>
    /// Eine einzelne Situation, über die es sich lohnt, den Nutzer zu
    /// informieren, mit den Wegen sie aufzulösen.
    ///
    /// Niemand außer dem Bildschirm selbst weiß, welche Felder, Seiten und
    /// Aktionen es gibt — [PrisaRel] ist gemeinsam genutzt und kennt keine
    /// davon. Die beiden Dinge, die sich von Bildschirm zu Bildschirm
    /// unterscheiden, das Sprungziel und die Aktionen, wandern darum in den
    /// Satz, statt dass das empfangende Ende sie zu raten versucht. Das
    /// empfangende Ende ist dann eine schlichte Weiche, die kein Verzeichnis
    /// der bekannten Situationen führt.
    /// </summary>
    public sealed record Advice
    {
        public Advice(string Reason, AdviceKind Kind, IReadOnlyList<AdviceAction> Actions, string? FieldKey = null, int? ProfilePage = default, string? HelpSlug = null)
        {
            this.Reason = Reason;
            this.Kind = Kind;
            this.Actions = Actions;
            this.FieldKey = FieldKey;
            this.ProfilePage = ProfilePage;
            this.HelpSlug = HelpSlug;
        }

        /// <summary>
        /// Short German legal phrase for why. One place, not a string repeated
        /// across every screen.
        ///
        /// <b>German</b>
        /// Kurze deutsche Rechtsgrundlage. Eine einzige Stelle statt einer
        /// Zeichenkette, die auf jedem Bildschirm wiederholt wird.
        /// </summary>
        public string Reason { get; init; }

        /// <summary>
        /// How seriously to treat it.
        ///
        /// <b>German</b>
        /// Wie ernst es zu nehmen ist.
        /// </summary>
        public AdviceKind Kind { get; init; }

        /// <summary>
        /// The ways to resolve it, in the order to offer them.
        ///
        /// <b>German</b>
        /// Die Wege, sie aufzulösen, in der Reihenfolge, sie anzubieten.
        /// </summary>
        public IReadOnlyList<AdviceAction> Actions { get; init; }

        /// <summary>
        /// The field this concerns, as [AdviceDirectory] names it. Null when
        /// the check concerns the document as a whole — and then there is
        /// nowhere to jump, so no jump button is offered.
        ///
        /// <b>German</b>
        /// Das Feld, um das es geht, wie [AdviceDirectory] es benennt. Null,
        /// wenn die Prüfung das gesamte Dokument betrifft — und dann gibt es
        /// kein Ziel, darum wird kein Sprungknopf angeboten.
        /// </summary>
        public string? FieldKey { get; init; }

        /// <summary>
        /// Where the field is, so jumping there is one step. Null when
        /// <see cref="P:PrisaRel.Advice.FieldKey" /> is null.
        ///
        /// <b>German</b>
        /// Wo das Feld ist, damit der Sprung ein Schritt ist. Null, wenn
        /// <see cref="P:PrisaRel.Advice.FieldKey" /> null ist.
        /// </summary>
        public int? ProfilePage { get; init; }

        /// <summary>
        /// Which help article belongs to this situation.
        ///
        /// <b>German</b>
        /// Welcher Hilfeartikel zu dieser Situation gehört.
        /// </summary>
        public string? HelpSlug { get; init; }

        public void Deconstruct(out string Reason, out AdviceKind Kind, out IReadOnlyList<AdviceAction> Actions, out string? FieldKey, out int? ProfilePage, out string? HelpSlug)
        {
            Reason = this.Reason;
            Kind = this.Kind;
            Actions = this.Actions;
            FieldKey = this.FieldKey;
            ProfilePage = this.ProfilePage;
            HelpSlug = this.HelpSlug;
        }
    }
}
