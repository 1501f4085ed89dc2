/*
 * Parses, prints and orders semantic versions. Parse picks a strict or loose pattern, fills
 * missing numbers with zero and builds an immutable instance whose prerelease and build are never
 * null. CompareTo orders by major, minor, patch, prerelease and then build. Equals, the equality
 * operators and the ordering operators all go through CompareTo, so two versions are equal only
 * when all five parts compare equal.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace RenbeDor.Entities
{
    /// <summary>
    /// A semantic version (major.minor.patch[-prerelease][+build]) as used for migration folder
    /// names. Equality and ordering follow semver precedence; the build part is compared last.
    /// </summary>
    public sealed class SemVersion : IComparable<SemVersion>, IComparable, IEquatable<SemVersion>
    {
        /// <summary>
        /// Needs all three numbers; prerelease and build may hold letters, digits, hyphens and
        /// dots, and ExplicitCapture keeps only the named groups.
        /// </summary>
        private static readonly Regex StrictRegex = new Regex(
            @"^(?<major>\d+)\.(?<minor>\d+)\.(?<patch>\d+)(-(?<pre>[0-9A-Za-z\-\.]+))?(\+(?<build>[0-9A-Za-z\-\.]+))?$",
            RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

        /// <summary>
        /// Same shape with minor and patch optional, so "2" and "2.1-rc" match.
        /// </summary>
        private static readonly Regex LooseRegex = new Regex(
            @"^(?<major>\d+)(\.(?<minor>\d+))?(\.(?<patch>\d+))?(-(?<pre>[0-9A-Za-z\-\.]+))?(\+(?<build>[0-9A-Za-z\-\.]+))?$",
            RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

        public SemVersion(int major, int minor = 0, int patch = 0, string prerelease = "", string build = "")
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            // Null becomes empty, so ToString and comparison can test Length without null checks.
            Prerelease = prerelease ?? "";
            Build = build ?? "";
        }

        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public string Prerelease { get; }
        public string Build { get; }

        /// <summary>
        /// Non-strict parsing also accepts "1" and "1.2" (missing parts are 0).
        /// </summary>
        public static SemVersion Parse(string version, bool strict = false)
        {
            // A null input becomes empty, which neither pattern matches, so it throws
            // ArgumentException.
            var match = (strict ? StrictRegex : LooseRegex).Match((version ?? "").Trim());
            if (!match.Success)
            {
                throw new ArgumentException("Invalid version '" + version + "'.", nameof(version));
            }
            // An unmatched group gives 0, e.g. loose "1.2-beta" yields 1.2.0 with prerelease
            // "beta"; a number too large for int throws OverflowException.
            Func<string, int> part = name => match.Groups[name].Success ? int.Parse(match.Groups[name].Value, CultureInfo.InvariantCulture) : 0;
            return new SemVersion(part("major"), part("minor"), part("patch"), match.Groups["pre"].Value, match.Groups["build"].Value);
        }

        public static bool TryParse(string version, out SemVersion semver, bool strict = false)
        {
            try
            {
                // Any exception from Parse, overflow included, becomes false with a null result.
                semver = Parse(version, strict);
                return true;
            }
            catch (Exception)
            {
                semver = null;
                return false;
            }
        }

        /// <summary>
        /// True when major, minor and patch are equal, ignoring prerelease and build.
        /// </summary>
        public static bool HasSameBaseVersion(SemVersion versionA, SemVersion versionB)
        {
            // Both arguments must be non-null; e.g. 1.2.3-beta and 1.2.3+7 give true.
            return versionA.Major == versionB.Major && versionA.Minor == versionB.Minor && versionA.Patch == versionB.Patch;
        }

        public override string ToString()
        {
            // Always prints three numbers, so loose-parsed "1" prints as "1.0.0".
            var version = Major + "." + Minor + "." + Patch;
            if (Prerelease.Length > 0) version += "-" + Prerelease;
            if (Build.Length > 0) version += "+" + Build;
            return version;
        }

        public int CompareTo(object obj)
        {
            // An object that is not a SemVersion becomes null and ranks below this instance.
            return CompareTo(obj as SemVersion);
        }

        public int CompareTo(SemVersion other)
        {
            if (ReferenceEquals(other, null)) return 1;
            var result = Major.CompareTo(other.Major);
            if (result != 0) return result;
            result = Minor.CompareTo(other.Minor);
            if (result != 0) return result;
            result = Patch.CompareTo(other.Patch);
            if (result != 0) return result;
            // A version without prerelease ranks above the same version with one.
            result = _compareIdentifiers(Prerelease, other.Prerelease, true);
            if (result != 0) return result;
            // Because build takes part, Equals and == treat 1.0.0+1 and 1.0.0+2 as different.
            return _compareIdentifiers(Build, other.Build, false);
        }

        private static int _compareIdentifiers(string a, string b, bool emptyIsHighest)
        {
            if (a == b) return 0;
            // For build the empty side ranks lower, so 1.0.0 sorts before 1.0.0+1.
            if (a.Length == 0) return emptyIsHighest ? 1 : -1;
            if (b.Length == 0) return emptyIsHighest ? -1 : 1;
            var partsA = a.Split('.');
            var partsB = b.Split('.');
            for (var i = 0; i < Math.Min(partsA.Length, partsB.Length); i++)
            {
                int numA, numB;
                // NumberStyles.None admits only digits, so "-1", " 2" or a digit run too large for
                // int counts as text.
                var isNumA = int.TryParse(partsA[i], NumberStyles.None, CultureInfo.InvariantCulture, out numA);
                var isNumB = int.TryParse(partsB[i], NumberStyles.None, CultureInfo.InvariantCulture, out numB);
                int result;
                // Numeric parts compare by value ("rc.2" before "rc.10") and rank below text ("1"
                // before "beta"); text compares ordinally, so uppercase sorts before lowercase.
                if (isNumA && isNumB) result = numA.CompareTo(numB);
                else if (isNumA) result = -1;
                else if (isNumB) result = 1;
                else result = string.CompareOrdinal(partsA[i], partsB[i]);
                if (result != 0) return result;
            }
            // With all shared parts equal, the longer list ranks higher, e.g. "rc.1" below
            // "rc.1.1".
            return partsA.Length.CompareTo(partsB.Length);
        }

        public bool Equals(SemVersion other)
        {
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SemVersion);
        }

        public override int GetHashCode()
        {
            // Only the numbers feed the hash; versions equal under CompareTo share them, so equal
            // versions hash alike.
            return (Major * 397 ^ Minor) * 397 ^ Patch;
        }

        public static bool operator ==(SemVersion left, SemVersion right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(SemVersion left, SemVersion right)
        {
            return !(left == right);
        }

        public static bool operator >(SemVersion left, SemVersion right)
        {
            return Compare(left, right) > 0;
        }

        public static bool operator <(SemVersion left, SemVersion right)
        {
            return Compare(left, right) < 0;
        }

        public static bool operator >=(SemVersion left, SemVersion right)
        {
            return Compare(left, right) >= 0;
        }

        public static bool operator <=(SemVersion left, SemVersion right)
        {
            return Compare(left, right) <= 0;
        }

        public static int Compare(SemVersion versionA, SemVersion versionB)
        {
            // A null left side equals only null and otherwise ranks lower, which lets the ordering
            // operators accept null.
            if (ReferenceEquals(versionA, null)) return ReferenceEquals(versionB, null) ? 0 : -1;
            return versionA.CompareTo(versionB);
        }
    }
}
