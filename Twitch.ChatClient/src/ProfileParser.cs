/*
 * Turns one raw line into fields of a message object, after Parse stores the line itself.
 * ParseFields returns early on empty text, on no pattern match, or when a required group failed.
 * Otherwise it reads named groups from the first MessagePattern match and collects every
 * TagPattern match into the values lookup. It then sets fields from those groups and afterwards
 * from values entries. Later steps overwrite earlier ones for currentKey, grade, displayName and
 * IsVip, so the order of the blocks decides the final result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class ProfileParser : IrcMessage
{
    public override void Parse(string text)
    {
        // rawText is kept before parsing, so it stays set even when ParseFields returns early.
        rawText = text;
        ParseFields(text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ParseFields(string text)
    {

        if (MeasureLength(text) == 0)
        {
            return;
        }

        MatchCollection matchCollection = MatchAll(MessagePattern, text);

        if (CountOf(matchCollection) == 0)
        {
            return;
        }

        // Only the first match is used; any further matches are ignored.
        Match match = GetMatchAt(matchCollection, 0);

        // If this group did not take part in the match, no field or values entry is set.
        if (!IsSuccessful(GetGroup(GetGroups(match), Module.r<string>(-1450800314))))
        {
            return;
        }

        currentKey = GetValue(GetGroup(GetGroups(match), Module.p<string>(911276349)));

        // TagPattern runs over the whole text, independently of the first match.
        MatchCollection tagMatches = MatchAll(TagPattern, text);
        IEnumerator enumerator = EnumerateMatches(tagMatches);

        try
        {
            while (AdvanceEnumerator(enumerator))
            {
                Match tagMatch = (Match) GetCurrent(enumerator);
                values.Add(GetValue(GetGroup(GetGroups(tagMatch), Module.s<string>(-1759372748))),
                    GetValue(GetGroup(GetGroups(tagMatch), Module.o<string>(-753247166))));
            }
        }
        finally
        {
            // Disposes the enumerator when it supports it, as a foreach loop would.
            IDisposable disposable = enumerator as IDisposable;

            if (disposable != null)
            {
                DisposeQuietly(disposable);
            }
        }

        // Each optional group is copied only when it matched; otherwise the field keeps its
        // earlier value.
        if (IsSuccessful(GetGroup(GetGroups(match), Module.p<string>(828935626))))
        {
            payload = GetValue(GetGroup(GetGroups(match), Module.s<string>(-1995354297)));
        }

        if (IsSuccessful(GetGroup(GetGroups(match), Module.q<string>(578825483))))
        {
            rawEntry = GetValue(GetGroup(GetGroups(match), Module.o<string>(-1911103244)));
        }

        if (IsSuccessful(GetGroup(GetGroups(match), Module.s<string>(1654562397))))
        {
            // For example, "#room" becomes "room".
            tag = TrimChars(GetValue(GetGroup(GetGroups(match), Module.r<string>(987351089))), new char[] {'#'});
        }

        if (!IsEmptyText(rawEntry) &&
            EqualsIgnoreCase(Module.p<string>(1701287512), rawEntry, StringComparison.OrdinalIgnoreCase))
        {
            // A case-insensitive match overrides the currentKey read from the first match.
            currentKey = Module.o<string>(1825109618);
        }

        if (!IsEmptyText(rawEntry) && ContainsText(rawEntry, Module.o<string>(1750436976)))
        {
            // For "Nick!user@host", splitting on '!' gives "user@host", the part before '@' is
            // "user", and grade becomes "Nick". Index [1] requires at least one '!' in rawEntry.
            displayName = ToLowerText(SplitText(SplitText(rawEntry, new char[] {'!'})[1], new char[] {'@'})[0]);
            grade = SplitText(rawEntry, new char[] {'!'})[0];
        }

        // A tag value fills displayName only when the split above left it empty.
        if (values.ContainsKey(Module.s<string>(709605159)) && IsEmptyText(displayName))
        {
            displayName = values[Module.q<string>(-1492050708)];
        }

        if (values.ContainsKey(Module.p<string>(-1837064688)))
        {
            summary = values[Module.r<string>(1219885293)];
        }

        if (values.ContainsKey(Module.p<string>(-668745977)))
        {
            // A tag value replaces the grade set from rawEntry.
            grade = values[Module.o<string>(-1687085318)];
        }

        if (values.ContainsKey(Module.s<string>(-516570958)))
        {
            hasNotes = ContainsText(values[Module.o<string>(-1836430602)], Module.p<string>(499572734));
            hasTag = ContainsText(values[Module.s<string>(-516570958)], Module.s<string>(1953437991));
            // The non-short-circuit | still evaluates the second lookup, and isFlagged is true
            // whenever hasNotes is.
            isFlagged =
                hasNotes |
                ContainsText(values[Module.o<string>(-1836430602)], Module.q<string>(-529383384));

            IsVip = ContainsText(values[Module.r<string>(-1101999008)], Module.q<string>(-118188748));
        }

        if (values.ContainsKey(Module.p<string>(-1129394248)))
        {
            // The presence of this key alone sets IsVip, overriding a false from the check above.
            IsVip = true;
        }

        // Set only by the first branch below, so the fallback checks are skipped once it matched.
        bool typeResolved = false;

        if (values.ContainsKey(Module.s<string>(332240889)))
        {
            hasBadge = ContainsText(values[Module.s<string>(332240889)], Module.p<string>(1914913614));

            if (EqualsIgnoreCase(values[Module.o<string>(-209504813)], Module.q<string>(1320992478),
                    StringComparison.OrdinalIgnoreCase))
            {
                currentKey = Module.r<string>(-1778855186);
                isPrivileged = true;
                currentKey = Module.q<string>(909797842);
                // ParseInt throws on non-numeric text, which ends parsing after the fields set so
                // far.
                age = ParseInt(values[Module.s<string>(490249283)]);
                typeResolved = true;
            }
            else if (EqualsIgnoreCase(values[Module.p<string>(-1200784160)], Module.p<string>(-372779152),
                         StringComparison.OrdinalIgnoreCase))
            {
                currentKey = Module.p<string>(-1623438586);
            }
        }

        // Runs when the badge-style key is missing, or when its value matched neither comparison
        // or only the second one.
        if (!typeResolved)
        {
            if (values.ContainsKey(Module.p<string>(-455119875)))
            {
                isPrivileged = true;
            }

            if (values.ContainsKey(Module.q<string>(293005888)))
            {
                currentKey = Module.q<string>(909797842);
                age = ParseInt(values[Module.s<string>(490249283)]);
            }
        }

        // The null check covers inputs where the payload group did not match.
        if (payload != null && StartsWithText(payload, Module.r<string>(1797763064)))
        {
            isAction = true;
            payload = TrimChars(payload, new char[] {'\u0001'});
            payload = TrimText(SubstringFrom(payload, 7));
        }
    }
}
