/*
 * Builds the list of collation names offered for one SQL Server major version number and returns
 * it as a sorted string array with a "<server default>" entry mixed in. GetCollations calls
 * CollationsForServer. That method picks one generator for version 8, 9, 10 or 11, or copies a
 * fixed name list for any other number, then appends the SQL_-prefixed names. Each generator walks
 * one or more tables of Collation entries, skips entries whose m_Name is null or empty, and joins
 * each remaining name to every suffix in the ending tables that apply to that version. The static
 * tables are only read: every method builds and fills a new list, so repeated calls give the same
 * result and do not affect each other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RedGate.SQLPackager.UI
{
    /// <summary>
    /// Every member is static and there is no instance state, so callers use the type name
    /// directly. With no access modifier the class is internal, so it is visible only inside its
    /// own assembly.
    /// </summary>
    class PackagerCollations
    {

        /// <summary>
        /// Base language prefixes read by the generators for versions 8, 9 and 10 (SS2KCollations,
        /// SS2K5Collations and SS2K8Collations). SS2K12Collations and the fallback branch do not
        /// read this table, so a prefix added here never reaches version 11. The flags in this
        /// table are never read: SS2KCollations and SS2K5Collations ignore m_Overriden, and
        /// SS2K8Collations checks it only for entries past the end of this array. The parameterless
        /// entries produce names only if their m_Name is set, because every loop skips null or
        /// empty names. The order of entries does not matter, because GetCollations sorts the final
        /// list.
        /// </summary>
        private static readonly Collation[] s_Langs =
                       {
                                    new Collation(),
                                    new Collation("Arabic", false),
                                    new Collation("Dari", false),
                                    new Collation("Chinese_Taiwan_Stroke", false),
                                    new Collation("Czech", false),
                                    new Collation("Danish_Norwegian", false),
                                    new Collation("Yakut", false),
                                    new Collation("Greek", false),
                                    new Collation("Latin1_General", false),
                                    new Collation("Traditional_Spanish", false),
                                    new Collation("Finnish_Swedish", false),
                                    new Collation("French", false),
                                    new Collation("Hebrew", false),
                                    new Collation("Hungarian", false),
                                    new Collation("Icelandic", false),
                                    new Collation("Corsican", false),
                                    new Collation("Japanese", false),
                                    new Collation("Korean_Wansung", false),
                                    new Collation("Maori", false),
                                    new Collation("Polish", false),
                                    new Collation("Romanian", false),
                                    new Collation("Cyrillic_General", false),
                                    new Collation("Croatian", false),
                                    new Collation("Slovak", false),
                                    new Collation("Albanian", false),
                                    new Collation("Thai", false),
                                    new Collation("Turkish", false),
                                    new Collation("Ukrainian", false),
                                    new Collation("Slovenian", false),
                                    new Collation("Estonian", false),
                                    new Collation("Latvian", false),
                                    new Collation("Lithuanian", false),
                                    new Collation("Vietnamese", false),
                                    new Collation("Macedonian", false),
                                    new Collation("Hindi", false),
                                    new Collation(),
                                    new Collation("Chinese_PRC", false),
                                    new Collation("Uighur", false),
                                    new Collation("Breton", false),
                                    new Collation("Lithuanian_Classic", false),
                                    new Collation("Modern_Spanish", false),
                                    new Collation("German_PhoneBook", false),
                                    new Collation("Hungarian_Technical", false),
                                    new Collation("Japanese_Unicode", false),
                                    new Collation("Korean_Wansung_Unicode", false),
                                    new Collation("Georgian_Modern_Sort", false),
                                    new Collation("Chinese_PRC_Stroke", false),
                                    new Collation("Chinese_Taiwan_Bopomofo", false),
                                    new Collation()
                              };

        /// <summary>
        /// Extra prefixes appended after s_Langs, read only by SS2K5Collations. These names already
        /// end in "_90" where needed and m_Overriden is not read for them. For example, "Korean_90"
        /// yields "Korean_90_BIN" through "Korean_90_CS_AS_KS_WS", plus "Korean_90_BIN2": 18 names.
        /// The parameterless entry in the middle adds nothing unless its name is non-empty.
        /// </summary>
        private static readonly Collation[] s_Langs2005 =
                        {
                                new Collation("Japanese_90", false),
                                new Collation("Chinese_PRC_90", false),
                                new Collation("Chinese_PRC_Stroke_90", false),
                                new Collation("Chinese_Taiwan_Bopomofo_90", false),
                                new Collation("Chinese_Taiwan_Stroke_90", false),
                                new Collation("Indic_General_90", false),
                                new Collation("Azeri_Latin_90", false),
                                new Collation("Kazakh_90", false),
                                new Collation("Uzbek_Latin_90", false),
                                new Collation("Tatar_90", false),
                                new Collation("Macedonian_FYROM_90", false),
                                new Collation("Syriac_90", false),
                                new Collation("Divehi_90", false),
                                new Collation("Azeri_Cyrillic_90", false),
                                new Collation("Chinese_Hong_Kong_Stroke_90", false),
                                new Collation(),
                                new Collation("Korean_90", false)
                        };

        /// <summary>
        /// Extra prefixes appended after s_Langs, read only by SS2K8Collations. Here the flag
        /// matters: true makes the generator append "_90" to the name before the endings are added.
        /// For example, ("Japanese", true) becomes "Japanese_90", giving "Japanese_90_BIN",
        /// "Japanese_90_BIN2" and so on. ("Mohawk", false) stays "Mohawk", giving "Mohawk_BIN".
        /// "Azeri_Latin" and "Azeri_Cyrillic" each appear twice, once with each flag, so both an
        /// Azeri_Latin_90 family and a plain Azeri_Latin family are produced. Flipping one flag
        /// renames that entry's whole family of 34 names.
        /// </summary>
        private static readonly Collation[] s_Langs2008 =
                        {
                                new Collation("Japanese", true),
                                new Collation("Chinese_PRC", true),
                                new Collation("Chinese_PRC_Stroke", true),
                                new Collation("Chinese_Taiwan_Bopomofo", true),
                                new Collation("Chinese_Taiwan_Stroke", true),
                                new Collation("Indic_General", true),
                                new Collation("Azeri_Latin", true),
                                new Collation("Kazakh", true),
                                new Collation("Uzbek_Latin", true),
                                new Collation("Tatar", true),
                                new Collation("Macedonian_FYROM", true),
                                new Collation("Syriac", true),
                                new Collation("Divehi", true),
                                new Collation("Azeri_Cyrillic", true),
                                new Collation("Chinese_Hong_Kong_Stroke", true),
                                new Collation("Mohawk", false),
                                new Collation("Korean", true),
                                new Collation("Chinese_Traditional_Stroke_Count", false),
                                new Collation("Chinese_Traditional_Bopomofo", false),
                                new Collation("Chinese_Simplified_Pinyin", false),
                                new Collation("Chinese_Simplified_Stroke_Order", false),
                                new Collation("Chinese_Traditional_Pinyin", false),
                                new Collation("Chinese_Traditional_Stroke_Order", false),
                                new Collation("Danish_Greenlandic", false),
                                new Collation("Japanese_XJIS", false),
                                new Collation("Japanese_Bushu_Kakusu", false),
                                new Collation("Norwegian", false),
                                new Collation("Romansh", false),
                                new Collation("Serbian_Latin", false),
                                new Collation("Serbian_Cyrillic", false),
                                new Collation("Bosnian_Latin", false),
                                new Collation("Bosnian_Cyrillic", false),
                                new Collation("Urdu", false),
                                new Collation("Persian", false),
                                new Collation("Mapudungan", false),
                                new Collation("Upper_Sorbian", false),
                                new Collation("Bashkir", false),
                                new Collation("Maltese", false),
                                new Collation("Sami_Norway", false),
                                new Collation("Sami_Sweden_Finland", false),
                                new Collation("Turkmen", false),
                                new Collation("Bengali", false),
                                new Collation("Assamese", false),
                                new Collation("Pashto", false),
                                new Collation("Tibetan", false),
                                new Collation("Welsh", false),
                                new Collation("Khmer", false),
                                new Collation("Lao", false),
                                new Collation("Frisian", false),
                                new Collation("Tamazight", false),
                                new Collation("Nepali", false),
                                new Collation("Azeri_Latin", false),
                                new Collation("Azeri_Cyrillic", false)
                        };

        /// <summary>
        /// Complete prefix table for version 11. SS2K12Collations reads only this array, so it must
        /// list every language on its own, including ones also in s_Langs. For example, "Hindi" and
        /// "Lithuanian_Classic" are in s_Langs but not here, so their names appear for versions 8
        /// to 10 but not 11. Every entry shown has the flag false, so "_90" comes only from names
        /// that already contain it. That is why "Divehi_90" and "Divehi" are listed separately,
        /// each producing its own family.
        /// </summary>
        private static readonly Collation[] s_Langs2012 =
                        {
                                new Collation("Albanian", false),
                                new Collation("Arabic", false),
                                new Collation("Assamese", false),
                                new Collation("Azeri_Cyrillic", false),
                                new Collation("Azeri_Latin", false),
                                new Collation("Bashkir", false),
                                new Collation("Bengali", false),
                                new Collation("Bosnian_Cyrillic", false),
                                new Collation("Bosnian_Latin", false),
                                new Collation("Breton", false),
                                new Collation("Chinese_Hong_Kong_Stroke_90", false),
                                new Collation("Chinese_PRC", false),
                                new Collation("Chinese_PRC_90", false),
                                new Collation("Chinese_PRC_Stroke", false),
                                new Collation("Chinese_PRC_Stroke_90", false),
                                new Collation("Chinese_Simplified_Pinyin", false),
                                new Collation("Chinese_Simplified_Stroke_Order", false),
                                new Collation("Chinese_Taiwan_Bopomofo", false),
                                new Collation("Chinese_Taiwan_Bopomofo_90", false),
                                new Collation("Chinese_Taiwan_Stroke", false),
                                new Collation("Chinese_Taiwan_Stroke_90", false),
                                new Collation("Chinese_Traditional_Bopomofo", false),
                                new Collation("Chinese_Traditional_Pinyin", false),
                                new Collation("Chinese_Traditional_Stroke_Count", false),
                                new Collation("Chinese_Traditional_Stroke_Order", false),
                                new Collation("Corsican", false),
                                new Collation("Croatian", false),
                                new Collation("Cyrillic_General", false),
                                new Collation("Czech", false),
                                new Collation("Danish_Greenlandic", false),
                                new Collation("Danish_Norwegian", false),
                                new Collation("Dari", false),
                                new Collation("Divehi_90", false),
                                new Collation("Divehi", false),
                                new Collation("Estonian", false),
                                new Collation("Finnish_Swedish", false),
                                new Collation("French", false),
                                new Collation("Frisian", false),
                                new Collation("Georgian_Modern_Sort", false),
                                new Collation("German_PhoneBook", false),
                                new Collation("Greek", false),
                                new Collation("Hebrew", false),
                                new Collation("Hungarian", false),
                                new Collation("Hungarian_Technical", false),
                                new Collation("Icelandic", false),
                                new Collation("Indic_General_90", false),
                                new Collation("Indic_General", false),
                                new Collation("Japanese", false),
                                new Collation("Japanese_90", false),
                                new Collation("Japanese_Bushu_Kakusu", false),
                                new Collation("Japanese_Unicode", false),
                                new Collation("Japanese_XJIS", false),
                                new Collation("Kazakh_90", false),
                                new Collation("Kazakh", false),
                                new Collation("Khmer", false),
                                new Collation("Korean_90", false),
                                new Collation("Korean", false),
                                new Collation("Korean_Wansung", false),
                                new Collation("Lao", false),
                                new Collation("Latin1_General", false),
                                new Collation("Latvian", false),
                                new Collation("Lithuanian", false),
                                new Collation("Macedonian_FYROM_90", false),
                                new Collation("Macedonian_FYROM", false),
                                new Collation("Maltese", false),
                                new Collation("Maori", false),
                                new Collation("Mapudungan", false),
                                new Collation("Modern_Spanish", false),
                                new Collation("Mohawk", false),
                                new Collation("Nepali", false),
                                new Collation("Norwegian", false),
                                new Collation("Pashto", false),
                                new Collation("Persian", false),
                                new Collation("Polish", false),
                                new Collation("Romanian", false),
                                new Collation("Romansh", false),
                                new Collation("Sami_Norway", false),
                                new Collation("Sami_Sweden_Finland", false),
                                new Collation("Serbian_Cyrillic", false),
                                new Collation("Serbian_Latin", false),
                                new Collation("Slovak", false),
                                new Collation("Slovenian", false),
                                new Collation("Syriac_90", false),
                                new Collation("Syriac", false),
                                new Collation("Tamazight", false),
                                new Collation("Tatar_90", false),
                                new Collation("Tatar", false),
                                new Collation("Thai", false),
                                new Collation("Tibetan", false),
                                new Collation("Traditional_Spanish", false),
                                new Collation("Turkish", false),
                                new Collation("Turkmen", false),
                                new Collation("Uighur", false),
                                new Collation("Ukrainian", false),
                                new Collation("Upper_Sorbian", false),
                                new Collation("Urdu", false),
                                new Collation("Uzbek_Latin_90", false),
                                new Collation("Uzbek_Latin", false),
                                new Collation("Vietnamese", false),
                                new Collation("Welsh", false),
                                new Collation("Yakut", false)
                        };

        /// <summary>
        /// Server-specific names added unchanged to the result for every version number, including
        /// the fallback branch. They get no suffix expansion, so each string here appears exactly
        /// once per call. CollationsForServer only copies these strings into a list with AddRange,
        /// so the array itself is never changed.
        /// </summary>
        private static readonly string[] SQL_COLLATIONS =
        {
            "SQL_1xCompat_CP850_CI_AS",
            "SQL_AltDiction_CP850_CI_AI",
            "SQL_AltDiction_CP850_CI_AS",
            "SQL_AltDiction_CP850_CS_AS",
            "SQL_AltDiction_Pref_CP850_CI_AS",
            "SQL_AltDiction2_CP1253_CS_AS",
            "SQL_Croatian_CP1250_CI_AS",
            "SQL_Croatian_CP1250_CS_AS",
            "SQL_Czech_CP1250_CI_AS",
            "SQL_Czech_CP1250_CS_AS",
            "SQL_Danish_Pref_CP1_CI_AS",
            "SQL_EBCDIC037_CP1_CS_AS",
            "SQL_EBCDIC273_CP1_CS_AS",
            "SQL_EBCDIC277_CP1_CS_AS",
            "SQL_EBCDIC278_CP1_CS_AS",
            "SQL_EBCDIC280_CP1_CS_AS",
            "SQL_EBCDIC284_CP1_CS_AS",
            "SQL_EBCDIC285_CP1_CS_AS",
            "SQL_EBCDIC297_CP1_CS_AS",
            "SQL_Estonian_CP1257_CI_AS",
            "SQL_Estonian_CP1257_CS_AS",
            "SQL_Hungarian_CP1250_CI_AS",
            "SQL_Hungarian_CP1250_CS_AS",
            "SQL_Icelandic_Pref_CP1_CI_AS",
            "SQL_Latin1_General_CP1_CI_AI",
            "SQL_Latin1_General_CP1_CI_AS",
            "SQL_Latin1_General_CP1_CS_AS",
            "SQL_Latin1_General_CP1250_CI_AS",
            "SQL_Latin1_General_CP1250_CS_AS",
            "SQL_Latin1_General_CP1251_CI_AS",
            "SQL_Latin1_General_CP1251_CS_AS",
            "SQL_Latin1_General_CP1253_CI_AI",
            "SQL_Latin1_General_CP1253_CI_AS",
            "SQL_Latin1_General_CP1253_CS_AS",
            "SQL_Latin1_General_CP1254_CI_AS",
            "SQL_Latin1_General_CP1254_CS_AS",
            "SQL_Latin1_General_CP1255_CI_AS",
            "SQL_Latin1_General_CP1255_CS_AS",
            "SQL_Latin1_General_CP1256_CI_AS",
            "SQL_Latin1_General_CP1256_CS_AS",
            "SQL_Latin1_General_CP1257_CI_AS",
            "SQL_Latin1_General_CP1257_CS_AS",
            "SQL_Latin1_General_CP437_BIN",
            "SQL_Latin1_General_CP437_BIN2",
            "SQL_Latin1_General_CP437_CI_AI",
            "SQL_Latin1_General_CP437_CI_AS",
            "SQL_Latin1_General_CP437_CS_AS",
            "SQL_Latin1_General_CP850_BIN",
            "SQL_Latin1_General_CP850_BIN2",
            "SQL_Latin1_General_CP850_CI_AI",
            "SQL_Latin1_General_CP850_CI_AS",
            "SQL_Latin1_General_CP850_CS_AS",
            "SQL_Latin1_General_Pref_CP1_CI_AS",
            "SQL_Latin1_General_Pref_CP437_CI_AS",
            "SQL_Latin1_General_Pref_CP850_CI_AS",
            "SQL_Latvian_CP1257_CI_AS",
            "SQL_Latvian_CP1257_CS_AS",
            "SQL_Lithuanian_CP1257_CI_AS",
            "SQL_Lithuanian_CP1257_CS_AS",
            "SQL_MixDiction_CP1253_CS_AS",
            "SQL_Polish_CP1250_CI_AS",
            "SQL_Polish_CP1250_CS_AS",
            "SQL_Romanian_CP1250_CI_AS",
            "SQL_Romanian_CP1250_CS_AS",
            "SQL_Scandinavian_CP850_CI_AS",
            "SQL_Scandinavian_CP850_CS_AS",
            "SQL_Scandinavian_Pref_CP850_CI_AS",
            "SQL_Slovak_CP1250_CI_AS",
            "SQL_Slovak_CP1250_CS_AS",
            "SQL_Slovenian_CP1250_CI_AS",
            "SQL_Slovenian_CP1250_CS_AS",
            "SQL_SwedishPhone_Pref_CP1_CI_AS",
            "SQL_SwedishStd_Pref_CP1_CI_AS",
            "SQL_Ukrainian_CP1251_CI_AS",
            "SQL_Ukrainian_CP1251_CS_AS"
        };

        /// <summary>
        /// Fully expanded names used when the version number matches none of the switch cases. Each
        /// language block lists complete names, not prefixes. For example, the Albanian block runs
        /// from "Albanian_BIN" and "Albanian_BIN2" through "Albanian_CS_AS_KS_WS", 18 names: the
        /// BIN forms plus 16 case, accent, kana and width combinations. None of the "_100" or "_SC"
        /// forms appear. This is a List rather than an array, so its contents can be changed.
        /// CollationsForServer copies it before appending to it, and that copy keeps the shared
        /// list from growing on every call.
        /// </summary>
        private static readonly List<string> BACKWARDS_COLLATIONS = new List<string>
        {
            "Albanian_BIN",
            "Albanian_BIN2",
            "Albanian_CI_AI",
            "Albanian_CI_AI_WS",
            "Albanian_CI_AI_KS",
            "Albanian_CI_AI_KS_WS",
            "Albanian_CI_AS",
            "Albanian_CI_AS_WS",
            "Albanian_CI_AS_KS",
            "Albanian_CI_AS_KS_WS",
            "Albanian_CS_AI",
            "Albanian_CS_AI_WS",
            "Albanian_CS_AI_KS",
            "Albanian_CS_AI_KS_WS",
            "Albanian_CS_AS",
            "Albanian_CS_AS_WS",
            "Albanian_CS_AS_KS",
            "Albanian_CS_AS_KS_WS",
            "Arabic_BIN",
            "Arabic_BIN2",
            "Arabic_CI_AI",
            "Arabic_CI_AI_WS",
            "Arabic_CI_AI_KS",
            "Arabic_CI_AI_KS_WS",
            "Arabic_CI_AS",
            "Arabic_CI_AS_WS",
            "Arabic_CI_AS_KS",
            "Arabic_CI_AS_KS_WS",
            "Arabic_CS_AI",
            "Arabic_CS_AI_WS",
            "Arabic_CS_AI_KS",
            "Arabic_CS_AI_KS_WS",
            "Arabic_CS_AS",
            "Arabic_CS_AS_WS",
            "Arabic_CS_AS_KS",
            "Arabic_CS_AS_KS_WS",
            "Azeri_Cyrillic_90_BIN",
            "Azeri_Cyrillic_90_BIN2",
            "Azeri_Cyrillic_90_CI_AI",
            "Azeri_Cyrillic_90_CI_AI_WS",
            "Azeri_Cyrillic_90_CI_AI_KS",
            "Azeri_Cyrillic_90_CI_AI_KS_WS",
            "Azeri_Cyrillic_90_CI_AS",
            "Azeri_Cyrillic_90_CI_AS_WS",
            "Azeri_Cyrillic_90_CI_AS_KS",
            "Azeri_Cyrillic_90_CI_AS_KS_WS",
            "Azeri_Cyrillic_90_CS_AI",
            "Azeri_Cyrillic_90_CS_AI_WS",
            "Azeri_Cyrillic_90_CS_AI_KS",
            "Azeri_Cyrillic_90_CS_AI_KS_WS",
            "Azeri_Cyrillic_90_CS_AS",
            "Azeri_Cyrillic_90_CS_AS_WS",
            "Azeri_Cyrillic_90_CS_AS_KS",
            "Azeri_Cyrillic_90_CS_AS_KS_WS",
            "Azeri_Latin_90_BIN",
            "Azeri_Latin_90_BIN2",
            "Azeri_Latin_90_CI_AI",
            "Azeri_Latin_90_CI_AI_WS",
            "Azeri_Latin_90_CI_AI_KS",
            "Azeri_Latin_90_CI_AI_KS_WS",
            "Azeri_Latin_90_CI_AS",
            "Azeri_Latin_90_CI_AS_WS",
            "Azeri_Latin_90_CI_AS_KS",
            "Azeri_Latin_90_CI_AS_KS_WS",
            "Azeri_Latin_90_CS_AI",
            "Azeri_Latin_90_CS_AI_WS",
            "Azeri_Latin_90_CS_AI_KS",
            "Azeri_Latin_90_CS_AI_KS_WS",
            "Azeri_Latin_90_CS_AS",
            "Azeri_Latin_90_CS_AS_WS",
            "Azeri_Latin_90_CS_AS_KS",
            "Azeri_Latin_90_CS_AS_KS_WS",
            "Chinese_Hong_Kong_Stroke_90_BIN",
            "Chinese_Hong_Kong_Stroke_90_BIN2",
            "Chinese_Hong_Kong_Stroke_90_CI_AI",
            "Chinese_Hong_Kong_Stroke_90_CI_AI_WS",
            "Chinese_Hong_Kong_Stroke_90_CI_AI_KS",
            "Chinese_Hong_Kong_Stroke_90_CI_AI_KS_WS",
            "Chinese_Hong_Kong_Stroke_90_CI_AS",
            "Chinese_Hong_Kong_Stroke_90_CI_AS_WS",
            "Chinese_Hong_Kong_Stroke_90_CI_AS_KS",
            "Chinese_Hong_Kong_Stroke_90_CI_AS_KS_WS",
            "Chinese_Hong_Kong_Stroke_90_CS_AI",
            "Chinese_Hong_Kong_Stroke_90_CS_AI_WS",
            "Chinese_Hong_Kong_Stroke_90_CS_AI_KS",
            "Chinese_Hong_Kong_Stroke_90_CS_AI_KS_WS",
            "Chinese_Hong_Kong_Stroke_90_CS_AS",
            "Chinese_Hong_Kong_Stroke_90_CS_AS_WS",
            "Chinese_Hong_Kong_Stroke_90_CS_AS_KS",
            "Chinese_Hong_Kong_Stroke_90_CS_AS_KS_WS",
            "Chinese_PRC_BIN",
            "Chinese_PRC_BIN2",
            "Chinese_PRC_CI_AI",
            "Chinese_PRC_CI_AI_WS",
            "Chinese_PRC_CI_AI_KS",
            "Chinese_PRC_CI_AI_KS_WS",
            "Chinese_PRC_CI_AS",
            "Chinese_PRC_CI_AS_WS",
            "Chinese_PRC_CI_AS_KS",
            "Chinese_PRC_CI_AS_KS_WS",
            "Chinese_PRC_CS_AI",
            "Chinese_PRC_CS_AI_WS",
            "Chinese_PRC_CS_AI_KS",
            "Chinese_PRC_CS_AI_KS_WS",
            "Chinese_PRC_CS_AS",
            "Chinese_PRC_CS_AS_WS",
            "Chinese_PRC_CS_AS_KS",
            "Chinese_PRC_CS_AS_KS_WS",
            "Chinese_PRC_90_BIN",
            "Chinese_PRC_90_BIN2",
            "Chinese_PRC_90_CI_AI",
            "Chinese_PRC_90_CI_AI_WS",
            "Chinese_PRC_90_CI_AI_KS",
            "Chinese_PRC_90_CI_AI_KS_WS",
            "Chinese_PRC_90_CI_AS",
            "Chinese_PRC_90_CI_AS_WS",
            "Chinese_PRC_90_CI_AS_KS",
            "Chinese_PRC_90_CI_AS_KS_WS",
            "Chinese_PRC_90_CS_AI",
            "Chinese_PRC_90_CS_AI_WS",
            "Chinese_PRC_90_CS_AI_KS",
            "Chinese_PRC_90_CS_AI_KS_WS",
            "Chinese_PRC_90_CS_AS",
            "Chinese_PRC_90_CS_AS_WS",
            "Chinese_PRC_90_CS_AS_KS",
            "Chinese_PRC_90_CS_AS_KS_WS",
            "Chinese_PRC_Stroke_BIN",
            "Chinese_PRC_Stroke_BIN2",
            "Chinese_PRC_Stroke_CI_AI",
            "Chinese_PRC_Stroke_CI_AI_WS",
            "Chinese_PRC_Stroke_CI_AI_KS",
            "Chinese_PRC_Stroke_CI_AI_KS_WS",
            "Chinese_PRC_Stroke_CI_AS",
            "Chinese_PRC_Stroke_CI_AS_WS",
            "Chinese_PRC_Stroke_CI_AS_KS",
            "Chinese_PRC_Stroke_CI_AS_KS_WS",
            "Chinese_PRC_Stroke_CS_AI",
            "Chinese_PRC_Stroke_CS_AI_WS",
            "Chinese_PRC_Stroke_CS_AI_KS",
            "Chinese_PRC_Stroke_CS_AI_KS_WS",
            "Chinese_PRC_Stroke_CS_AS",
            "Chinese_PRC_Stroke_CS_AS_WS",
            "Chinese_PRC_Stroke_CS_AS_KS",
            "Chinese_PRC_Stroke_CS_AS_KS_WS",
            "Chinese_PRC_Stroke_90_BIN",
            "Chinese_PRC_Stroke_90_BIN2",
            "Chinese_PRC_Stroke_90_CI_AI",
            "Chinese_PRC_Stroke_90_CI_AI_WS",
            "Chinese_PRC_Stroke_90_CI_AI_KS",
            "Chinese_PRC_Stroke_90_CI_AI_KS_WS",
            "Chinese_PRC_Stroke_90_CI_AS",
            "Chinese_PRC_Stroke_90_CI_AS_WS",
            "Chinese_PRC_Stroke_90_CI_AS_KS",
            "Chinese_PRC_Stroke_90_CI_AS_KS_WS",
            "Chinese_PRC_Stroke_90_CS_AI",
            "Chinese_PRC_Stroke_90_CS_AI_WS",
            "Chinese_PRC_Stroke_90_CS_AI_KS",
            "Chinese_PRC_Stroke_90_CS_AI_KS_WS",
            "Chinese_PRC_Stroke_90_CS_AS",
            "Chinese_PRC_Stroke_90_CS_AS_WS",
            "Chinese_PRC_Stroke_90_CS_AS_KS",
            "Chinese_PRC_Stroke_90_CS_AS_KS_WS",
            "Chinese_Taiwan_Bopomofo_BIN",
            "Chinese_Taiwan_Bopomofo_BIN2",
            "Chinese_Taiwan_Bopomofo_CI_AI",
            "Chinese_Taiwan_Bopomofo_CI_AI_WS",
            "Chinese_Taiwan_Bopomofo_CI_AI_KS",
            "Chinese_Taiwan_Bopomofo_CI_AI_KS_WS",
            "Chinese_Taiwan_Bopomofo_CI_AS",
            "Chinese_Taiwan_Bopomofo_CI_AS_WS",
            "Chinese_Taiwan_Bopomofo_CI_AS_KS",
            "Chinese_Taiwan_Bopomofo_CI_AS_KS_WS",
            "Chinese_Taiwan_Bopomofo_CS_AI",
            "Chinese_Taiwan_Bopomofo_CS_AI_WS",
            "Chinese_Taiwan_Bopomofo_CS_AI_KS",
            "Chinese_Taiwan_Bopomofo_CS_AI_KS_WS",
            "Chinese_Taiwan_Bopomofo_CS_AS",
            "Chinese_Taiwan_Bopomofo_CS_AS_WS",
            "Chinese_Taiwan_Bopomofo_CS_AS_KS",
            "Chinese_Taiwan_Bopomofo_CS_AS_KS_WS",
            "Chinese_Taiwan_Bopomofo_90_BIN",
            "Chinese_Taiwan_Bopomofo_90_BIN2",
            "Chinese_Taiwan_Bopomofo_90_CI_AI",
            "Chinese_Taiwan_Bopomofo_90_CI_AI_WS",
            "Chinese_Taiwan_Bopomofo_90_CI_AI_KS",
            "Chinese_Taiwan_Bopomofo_90_CI_AI_KS_WS",
            "Chinese_Taiwan_Bopomofo_90_CI_AS",
            "Chinese_Taiwan_Bopomofo_90_CI_AS_WS",
            "Chinese_Taiwan_Bopomofo_90_CI_AS_KS",
            "Chinese_Taiwan_Bopomofo_90_CI_AS_KS_WS",
            "Chinese_Taiwan_Bopomofo_90_CS_AI",
            "Chinese_Taiwan_Bopomofo_90_CS_AI_WS",
            "Chinese_Taiwan_Bopomofo_90_CS_AI_KS",
            "Chinese_Taiwan_Bopomofo_90_CS_AI_KS_WS",
            "Chinese_Taiwan_Bopomofo_90_CS_AS",
            "Chinese_Taiwan_Bopomofo_90_CS_AS_WS",
            "Chinese_Taiwan_Bopomofo_90_CS_AS_KS",
            "Chinese_Taiwan_Bopomofo_90_CS_AS_KS_WS",
            "Chinese_Taiwan_Stroke_BIN",
            "Chinese_Taiwan_Stroke_BIN2",
            "Chinese_Taiwan_Stroke_CI_AI",
            "Chinese_Taiwan_Stroke_CI_AI_WS",
            "Chinese_Taiwan_Stroke_CI_AI_KS",
            "Chinese_Taiwan_Stroke_CI_AI_KS_WS",
            "Chinese_Taiwan_Stroke_CI_AS",
            "Chinese_Taiwan_Stroke_CI_AS_WS",
            "Chinese_Taiwan_Stroke_CI_AS_KS",
            "Chinese_Taiwan_Stroke_CI_AS_KS_WS",
            "Chinese_Taiwan_Stroke_CS_AI",
            "Chinese_Taiwan_Stroke_CS_AI_WS",
            "Chinese_Taiwan_Stroke_CS_AI_KS",
            "Chinese_Taiwan_Stroke_CS_AI_KS_WS",
            "Chinese_Taiwan_Stroke_CS_AS",
            "Chinese_Taiwan_Stroke_CS_AS_WS",
            "Chinese_Taiwan_Stroke_CS_AS_KS",
            "Chinese_Taiwan_Stroke_CS_AS_KS_WS",
            "Chinese_Taiwan_Stroke_90_BIN",
            "Chinese_Taiwan_Stroke_90_BIN2",
            "Chinese_Taiwan_Stroke_90_CI_AI",
            "Chinese_Taiwan_Stroke_90_CI_AI_WS",
            "Chinese_Taiwan_Stroke_90_CI_AI_KS",
            "Chinese_Taiwan_Stroke_90_CI_AI_KS_WS",
            "Chinese_Taiwan_Stroke_90_CI_AS",
            "Chinese_Taiwan_Stroke_90_CI_AS_WS",
            "Chinese_Taiwan_Stroke_90_CI_AS_KS",
            "Chinese_Taiwan_Stroke_90_CI_AS_KS_WS",
            "Chinese_Taiwan_Stroke_90_CS_AI",
            "Chinese_Taiwan_Stroke_90_CS_AI_WS",
            "Chinese_Taiwan_Stroke_90_CS_AI_KS",
            "Chinese_Taiwan_Stroke_90_CS_AI_KS_WS",
            "Chinese_Taiwan_Stroke_90_CS_AS",
            "Chinese_Taiwan_Stroke_90_CS_AS_WS",
            "Chinese_Taiwan_Stroke_90_CS_AS_KS",
            "Chinese_Taiwan_Stroke_90_CS_AS_KS_WS",
            "Croatian_BIN",
            "Croatian_BIN2",
            "Croatian_CI_AI",
            "Croatian_CI_AI_WS",
            "Croatian_CI_AI_KS",
            "Croatian_CI_AI_KS_WS",
            "Croatian_CI_AS",
            "Croatian_CI_AS_WS",
            "Croatian_CI_AS_KS",
            "Croatian_CI_AS_KS_WS",
            "Croatian_CS_AI",
            "Croatian_CS_AI_WS",
            "Croatian_CS_AI_KS",
            "Croatian_CS_AI_KS_WS",
            "Croatian_CS_AS",
            "Croatian_CS_AS_WS",
            "Croatian_CS_AS_KS",
            "Croatian_CS_AS_KS_WS",
            "Cyrillic_General_BIN",
            "Cyrillic_General_BIN2",
            "Cyrillic_General_CI_AI",
            "Cyrillic_General_CI_AI_WS",
            "Cyrillic_General_CI_AI_KS",
            "Cyrillic_General_CI_AI_KS_WS",
            "Cyrillic_General_CI_AS",
            "Cyrillic_General_CI_AS_WS",
            "Cyrillic_General_CI_AS_KS",
            "Cyrillic_General_CI_AS_KS_WS",
            "Cyrillic_General_CS_AI",
            "Cyrillic_General_CS_AI_WS",
            "Cyrillic_General_CS_AI_KS",
            "Cyrillic_General_CS_AI_KS_WS",
            "Cyrillic_General_CS_AS",
            "Cyrillic_General_CS_AS_WS",
            "Cyrillic_General_CS_AS_KS",
            "Cyrillic_General_CS_AS_KS_WS",
            "Czech_BIN",
            "Czech_BIN2",
            "Czech_CI_AI",
            "Czech_CI_AI_WS",
            "Czech_CI_AI_KS",
            "Czech_CI_AI_KS_WS",
            "Czech_CI_AS",
            "Czech_CI_AS_WS",
            "Czech_CI_AS_KS",
            "Czech_CI_AS_KS_WS",
            "Czech_CS_AI",
            "Czech_CS_AI_WS",
            "Czech_CS_AI_KS",
            "Czech_CS_AI_KS_WS",
            "Czech_CS_AS",
            "Czech_CS_AS_WS",
            "Czech_CS_AS_KS",
            "Czech_CS_AS_KS_WS",
            "Danish_Norwegian_BIN",
            "Danish_Norwegian_BIN2",
            "Danish_Norwegian_CI_AI",
            "Danish_Norwegian_CI_AI_WS",
            "Danish_Norwegian_CI_AI_KS",
            "Danish_Norwegian_CI_AI_KS_WS",
            "Danish_Norwegian_CI_AS",
            "Danish_Norwegian_CI_AS_WS",
            "Danish_Norwegian_CI_AS_KS",
            "Danish_Norwegian_CI_AS_KS_WS",
            "Danish_Norwegian_CS_AI",
            "Danish_Norwegian_CS_AI_WS",
            "Danish_Norwegian_CS_AI_KS",
            "Danish_Norwegian_CS_AI_KS_WS",
            "Danish_Norwegian_CS_AS",
            "Danish_Norwegian_CS_AS_WS",
            "Danish_Norwegian_CS_AS_KS",
            "Danish_Norwegian_CS_AS_KS_WS",
            "Divehi_90_BIN",
            "Divehi_90_BIN2",
            "Divehi_90_CI_AI",
            "Divehi_90_CI_AI_WS",
            "Divehi_90_CI_AI_KS",
            "Divehi_90_CI_AI_KS_WS",
            "Divehi_90_CI_AS",
            "Divehi_90_CI_AS_WS",
            "Divehi_90_CI_AS_KS",
            "Divehi_90_CI_AS_KS_WS",
            "Divehi_90_CS_AI",
            "Divehi_90_CS_AI_WS",
            "Divehi_90_CS_AI_KS",
            "Divehi_90_CS_AI_KS_WS",
            "Divehi_90_CS_AS",
            "Divehi_90_CS_AS_WS",
            "Divehi_90_CS_AS_KS",
            "Divehi_90_CS_AS_KS_WS",
            "Estonian_BIN",
            "Estonian_BIN2",
            "Estonian_CI_AI",
            "Estonian_CI_AI_WS",
            "Estonian_CI_AI_KS",
            "Estonian_CI_AI_KS_WS",
            "Estonian_CI_AS",
            "Estonian_CI_AS_WS",
            "Estonian_CI_AS_KS",
            "Estonian_CI_AS_KS_WS",
            "Estonian_CS_AI",
            "Estonian_CS_AI_WS",
            "Estonian_CS_AI_KS",
            "Estonian_CS_AI_KS_WS",
            "Estonian_CS_AS",
            "Estonian_CS_AS_WS",
            "Estonian_CS_AS_KS",
            "Estonian_CS_AS_KS_WS",
            "Finnish_Swedish_BIN",
            "Finnish_Swedish_BIN2",
            "Finnish_Swedish_CI_AI",
            "Finnish_Swedish_CI_AI_WS",
            "Finnish_Swedish_CI_AI_KS",
            "Finnish_Swedish_CI_AI_KS_WS",
            "Finnish_Swedish_CI_AS",
            "Finnish_Swedish_CI_AS_WS",
            "Finnish_Swedish_CI_AS_KS",
            "Finnish_Swedish_CI_AS_KS_WS",
            "Finnish_Swedish_CS_AI",
            "Finnish_Swedish_CS_AI_WS",
            "Finnish_Swedish_CS_AI_KS",
            "Finnish_Swedish_CS_AI_KS_WS",
            "Finnish_Swedish_CS_AS",
            "Finnish_Swedish_CS_AS_WS",
            "Finnish_Swedish_CS_AS_KS",
            "Finnish_Swedish_CS_AS_KS_WS",
            "French_BIN",
            "French_BIN2",
            "French_CI_AI",
            "French_CI_AI_WS",
            "French_CI_AI_KS",
            "French_CI_AI_KS_WS",
            "French_CI_AS",
            "French_CI_AS_WS",
            "French_CI_AS_KS",
            "French_CI_AS_KS_WS",
            "French_CS_AI",
            "French_CS_AI_WS",
            "French_CS_AI_KS",
            "French_CS_AI_KS_WS",
            "French_CS_AS",
            "French_CS_AS_WS",
            "French_CS_AS_KS",
            "French_CS_AS_KS_WS",
            "Georgian_Modern_Sort_BIN",
            "Georgian_Modern_Sort_BIN2",
            "Georgian_Modern_Sort_CI_AI",
            "Georgian_Modern_Sort_CI_AI_WS",
            "Georgian_Modern_Sort_CI_AI_KS",
            "Georgian_Modern_Sort_CI_AI_KS_WS",
            "Georgian_Modern_Sort_CI_AS",
            "Georgian_Modern_Sort_CI_AS_WS",
            "Georgian_Modern_Sort_CI_AS_KS",
            "Georgian_Modern_Sort_CI_AS_KS_WS",
            "Georgian_Modern_Sort_CS_AI",
            "Georgian_Modern_Sort_CS_AI_WS",
            "Georgian_Modern_Sort_CS_AI_KS",
            "Georgian_Modern_Sort_CS_AI_KS_WS",
            "Georgian_Modern_Sort_CS_AS",
            "Georgian_Modern_Sort_CS_AS_WS",
            "Georgian_Modern_Sort_CS_AS_KS",
            "Georgian_Modern_Sort_CS_AS_KS_WS",
            "German_PhoneBook_BIN",
            "German_PhoneBook_BIN2",
            "German_PhoneBook_CI_AI",
            "German_PhoneBook_CI_AI_WS",
            "German_PhoneBook_CI_AI_KS",
            "German_PhoneBook_CI_AI_KS_WS",
            "German_PhoneBook_CI_AS",
            "German_PhoneBook_CI_AS_WS",
            "German_PhoneBook_CI_AS_KS",
            "German_PhoneBook_CI_AS_KS_WS",
            "German_PhoneBook_CS_AI",
            "German_PhoneBook_CS_AI_WS",
            "German_PhoneBook_CS_AI_KS",
            "German_PhoneBook_CS_AI_KS_WS",
            "German_PhoneBook_CS_AS",
            "German_PhoneBook_CS_AS_WS",
            "German_PhoneBook_CS_AS_KS",
            "German_PhoneBook_CS_AS_KS_WS",
            "Greek_BIN",
            "Greek_BIN2",
            "Greek_CI_AI",
            "Greek_CI_AI_WS",
            "Greek_CI_AI_KS",
            "Greek_CI_AI_KS_WS",
            "Greek_CI_AS",
            "Greek_CI_AS_WS",
            "Greek_CI_AS_KS",
            "Greek_CI_AS_KS_WS",
            "Greek_CS_AI",
            "Greek_CS_AI_WS",
            "Greek_CS_AI_KS",
            "Greek_CS_AI_KS_WS",
            "Greek_CS_AS",
            "Greek_CS_AS_WS",
            "Greek_CS_AS_KS",
            "Greek_CS_AS_KS_WS",
            "Hebrew_BIN",
            "Hebrew_BIN2",
            "Hebrew_CI_AI",
            "Hebrew_CI_AI_WS",
            "Hebrew_CI_AI_KS",
            "Hebrew_CI_AI_KS_WS",
            "Hebrew_CI_AS",
            "Hebrew_CI_AS_WS",
            "Hebrew_CI_AS_KS",
            "Hebrew_CI_AS_KS_WS",
            "Hebrew_CS_AI",
            "Hebrew_CS_AI_WS",
            "Hebrew_CS_AI_KS",
            "Hebrew_CS_AI_KS_WS",
            "Hebrew_CS_AS",
            "Hebrew_CS_AS_WS",
            "Hebrew_CS_AS_KS",
            "Hebrew_CS_AS_KS_WS",
            "Hungarian_BIN",
            "Hungarian_BIN2",
            "Hungarian_CI_AI",
            "Hungarian_CI_AI_WS",
            "Hungarian_CI_AI_KS",
            "Hungarian_CI_AI_KS_WS",
            "Hungarian_CI_AS",
            "Hungarian_CI_AS_WS",
            "Hungarian_CI_AS_KS",
            "Hungarian_CI_AS_KS_WS",
            "Hungarian_CS_AI",
            "Hungarian_CS_AI_WS",
            "Hungarian_CS_AI_KS",
            "Hungarian_CS_AI_KS_WS",
            "Hungarian_CS_AS",
            "Hungarian_CS_AS_WS",
            "Hungarian_CS_AS_KS",
            "Hungarian_CS_AS_KS_WS",
            "Hungarian_Technical_BIN",
            "Hungarian_Technical_BIN2",
            "Hungarian_Technical_CI_AI",
            "Hungarian_Technical_CI_AI_WS",
            "Hungarian_Technical_CI_AI_KS",
            "Hungarian_Technical_CI_AI_KS_WS",
            "Hungarian_Technical_CI_AS",
            "Hungarian_Technical_CI_AS_WS",
            "Hungarian_Technical_CI_AS_KS",
            "Hungarian_Technical_CI_AS_KS_WS",
            "Hungarian_Technical_CS_AI",
            "Hungarian_Technical_CS_AI_WS",
            "Hungarian_Technical_CS_AI_KS",
            "Hungarian_Technical_CS_AI_KS_WS",
            "Hungarian_Technical_CS_AS",
            "Hungarian_Technical_CS_AS_WS",
            "Hungarian_Technical_CS_AS_KS",
            "Hungarian_Technical_CS_AS_KS_WS",
            "Icelandic_BIN",
            "Icelandic_BIN2",
            "Icelandic_CI_AI",
            "Icelandic_CI_AI_WS",
            "Icelandic_CI_AI_KS",
            "Icelandic_CI_AI_KS_WS",
            "Icelandic_CI_AS",
            "Icelandic_CI_AS_WS",
            "Icelandic_CI_AS_KS",
            "Icelandic_CI_AS_KS_WS",
            "Icelandic_CS_AI",
            "Icelandic_CS_AI_WS",
            "Icelandic_CS_AI_KS",
            "Icelandic_CS_AI_KS_WS",
            "Icelandic_CS_AS",
            "Icelandic_CS_AS_WS",
            "Icelandic_CS_AS_KS",
            "Icelandic_CS_AS_KS_WS",
            "Indic_General_90_BIN",
            "Indic_General_90_BIN2",
            "Indic_General_90_CI_AI",
            "Indic_General_90_CI_AI_WS",
            "Indic_General_90_CI_AI_KS",
            "Indic_General_90_CI_AI_KS_WS",
            "Indic_General_90_CI_AS",
            "Indic_General_90_CI_AS_WS",
            "Indic_General_90_CI_AS_KS",
            "Indic_General_90_CI_AS_KS_WS",
            "Indic_General_90_CS_AI",
            "Indic_General_90_CS_AI_WS",
            "Indic_General_90_CS_AI_KS",
            "Indic_General_90_CS_AI_KS_WS",
            "Indic_General_90_CS_AS",
            "Indic_General_90_CS_AS_WS",
            "Indic_General_90_CS_AS_KS",
            "Indic_General_90_CS_AS_KS_WS",
            "Japanese_BIN",
            "Japanese_BIN2",
            "Japanese_CI_AI",
            "Japanese_CI_AI_WS",
            "Japanese_CI_AI_KS",
            "Japanese_CI_AI_KS_WS",
            "Japanese_CI_AS",
            "Japanese_CI_AS_WS",
            "Japanese_CI_AS_KS",
            "Japanese_CI_AS_KS_WS",
            "Japanese_CS_AI",
            "Japanese_CS_AI_WS",
            "Japanese_CS_AI_KS",
            "Japanese_CS_AI_KS_WS",
            "Japanese_CS_AS",
            "Japanese_CS_AS_WS",
            "Japanese_CS_AS_KS",
            "Japanese_CS_AS_KS_WS",
            "Japanese_90_BIN",
            "Japanese_90_BIN2",
            "Japanese_90_CI_AI",
            "Japanese_90_CI_AI_WS",
            "Japanese_90_CI_AI_KS",
            "Japanese_90_CI_AI_KS_WS",
            "Japanese_90_CI_AS",
            "Japanese_90_CI_AS_WS",
            "Japanese_90_CI_AS_KS",
            "Japanese_90_CI_AS_KS_WS",
            "Japanese_90_CS_AI",
            "Japanese_90_CS_AI_WS",
            "Japanese_90_CS_AI_KS",
            "Japanese_90_CS_AI_KS_WS",
            "Japanese_90_CS_AS",
            "Japanese_90_CS_AS_WS",
            "Japanese_90_CS_AS_KS",
            "Japanese_90_CS_AS_KS_WS",
            "Japanese_Unicode_BIN",
            "Japanese_Unicode_BIN2",
            "Japanese_Unicode_CI_AI",
            "Japanese_Unicode_CI_AI_WS",
            "Japanese_Unicode_CI_AI_KS",
            "Japanese_Unicode_CI_AI_KS_WS",
            "Japanese_Unicode_CI_AS",
            "Japanese_Unicode_CI_AS_WS",
            "Japanese_Unicode_CI_AS_KS",
            "Japanese_Unicode_CI_AS_KS_WS",
            "Japanese_Unicode_CS_AI",
            "Japanese_Unicode_CS_AI_WS",
            "Japanese_Unicode_CS_AI_KS",
            "Japanese_Unicode_CS_AI_KS_WS",
            "Japanese_Unicode_CS_AS",
            "Japanese_Unicode_CS_AS_WS",
            "Japanese_Unicode_CS_AS_KS",
            "Japanese_Unicode_CS_AS_KS_WS",
            "Kazakh_90_BIN",
            "Kazakh_90_BIN2",
            "Kazakh_90_CI_AI",
            "Kazakh_90_CI_AI_WS",
            "Kazakh_90_CI_AI_KS",
            "Kazakh_90_CI_AI_KS_WS",
            "Kazakh_90_CI_AS",
            "Kazakh_90_CI_AS_WS",
            "Kazakh_90_CI_AS_KS",
            "Kazakh_90_CI_AS_KS_WS",
            "Kazakh_90_CS_AI",
            "Kazakh_90_CS_AI_WS",
            "Kazakh_90_CS_AI_KS",
            "Kazakh_90_CS_AI_KS_WS",
            "Kazakh_90_CS_AS",
            "Kazakh_90_CS_AS_WS",
            "Kazakh_90_CS_AS_KS",
            "Kazakh_90_CS_AS_KS_WS",
            "Korean_90_BIN",
            "Korean_90_BIN2",
            "Korean_90_CI_AI",
            "Korean_90_CI_AI_WS",
            "Korean_90_CI_AI_KS",
            "Korean_90_CI_AI_KS_WS",
            "Korean_90_CI_AS",
            "Korean_90_CI_AS_WS",
            "Korean_90_CI_AS_KS",
            "Korean_90_CI_AS_KS_WS",
            "Korean_90_CS_AI",
            "Korean_90_CS_AI_WS",
            "Korean_90_CS_AI_KS",
            "Korean_90_CS_AI_KS_WS",
            "Korean_90_CS_AS",
            "Korean_90_CS_AS_WS",
            "Korean_90_CS_AS_KS",
            "Korean_90_CS_AS_KS_WS",
            "Korean_Wansung_BIN",
            "Korean_Wansung_BIN2",
            "Korean_Wansung_CI_AI",
            "Korean_Wansung_CI_AI_WS",
            "Korean_Wansung_CI_AI_KS",
            "Korean_Wansung_CI_AI_KS_WS",
            "Korean_Wansung_CI_AS",
            "Korean_Wansung_CI_AS_WS",
            "Korean_Wansung_CI_AS_KS",
            "Korean_Wansung_CI_AS_KS_WS",
            "Korean_Wansung_CS_AI",
            "Korean_Wansung_CS_AI_WS",
            "Korean_Wansung_CS_AI_KS",
            "Korean_Wansung_CS_AI_KS_WS",
            "Korean_Wansung_CS_AS",
            "Korean_Wansung_CS_AS_WS",
            "Korean_Wansung_CS_AS_KS",
            "Korean_Wansung_CS_AS_KS_WS",
            "Latin1_General_BIN",
            "Latin1_General_BIN2",
            "Latin1_General_CI_AI",
            "Latin1_General_CI_AI_WS",
            "Latin1_General_CI_AI_KS",
            "Latin1_General_CI_AI_KS_WS",
            "Latin1_General_CI_AS",
            "Latin1_General_CI_AS_WS",
            "Latin1_General_CI_AS_KS",
            "Latin1_General_CI_AS_KS_WS",
            "Latin1_General_CS_AI",
            "Latin1_General_CS_AI_WS",
            "Latin1_General_CS_AI_KS",
            "Latin1_General_CS_AI_KS_WS",
            "Latin1_General_CS_AS",
            "Latin1_General_CS_AS_WS",
            "Latin1_General_CS_AS_KS",
            "Latin1_General_CS_AS_KS_WS",
            "Latvian_BIN",
            "Latvian_BIN2",
            "Latvian_CI_AI",
            "Latvian_CI_AI_WS",
            "Latvian_CI_AI_KS",
            "Latvian_CI_AI_KS_WS",
            "Latvian_CI_AS",
            "Latvian_CI_AS_WS",
            "Latvian_CI_AS_KS",
            "Latvian_CI_AS_KS_WS",
            "Latvian_CS_AI",
            "Latvian_CS_AI_WS",
            "Latvian_CS_AI_KS",
            "Latvian_CS_AI_KS_WS",
            "Latvian_CS_AS",
            "Latvian_CS_AS_WS",
            "Latvian_CS_AS_KS",
            "Latvian_CS_AS_KS_WS",
            "Lithuanian_BIN",
            "Lithuanian_BIN2",
            "Lithuanian_CI_AI",
            "Lithuanian_CI_AI_WS",
            "Lithuanian_CI_AI_KS",
            "Lithuanian_CI_AI_KS_WS",
            "Lithuanian_CI_AS",
            "Lithuanian_CI_AS_WS",
            "Lithuanian_CI_AS_KS",
            "Lithuanian_CI_AS_KS_WS",
            "Lithuanian_CS_AI",
            "Lithuanian_CS_AI_WS",
            "Lithuanian_CS_AI_KS",
            "Lithuanian_CS_AI_KS_WS",
            "Lithuanian_CS_AS",
            "Lithuanian_CS_AS_WS",
            "Lithuanian_CS_AS_KS",
            "Lithuanian_CS_AS_KS_WS",
            "Macedonian_FYROM_90_BIN",
            "Macedonian_FYROM_90_BIN2",
            "Macedonian_FYROM_90_CI_AI",
            "Macedonian_FYROM_90_CI_AI_WS",
            "Macedonian_FYROM_90_CI_AI_KS",
            "Macedonian_FYROM_90_CI_AI_KS_WS",
            "Macedonian_FYROM_90_CI_AS",
            "Macedonian_FYROM_90_CI_AS_WS",
            "Macedonian_FYROM_90_CI_AS_KS",
            "Macedonian_FYROM_90_CI_AS_KS_WS",
            "Macedonian_FYROM_90_CS_AI",
            "Macedonian_FYROM_90_CS_AI_WS",
            "Macedonian_FYROM_90_CS_AI_KS",
            "Macedonian_FYROM_90_CS_AI_KS_WS",
            "Macedonian_FYROM_90_CS_AS",
            "Macedonian_FYROM_90_CS_AS_WS",
            "Macedonian_FYROM_90_CS_AS_KS",
            "Macedonian_FYROM_90_CS_AS_KS_WS",
            "Modern_Spanish_BIN",
            "Modern_Spanish_BIN2",
            "Modern_Spanish_CI_AI",
            "Modern_Spanish_CI_AI_WS",
            "Modern_Spanish_CI_AI_KS",
            "Modern_Spanish_CI_AI_KS_WS",
            "Modern_Spanish_CI_AS",
            "Modern_Spanish_CI_AS_WS",
            "Modern_Spanish_CI_AS_KS",
            "Modern_Spanish_CI_AS_KS_WS",
            "Modern_Spanish_CS_AI",
            "Modern_Spanish_CS_AI_WS",
            "Modern_Spanish_CS_AI_KS",
            "Modern_Spanish_CS_AI_KS_WS",
            "Modern_Spanish_CS_AS",
            "Modern_Spanish_CS_AS_WS",
            "Modern_Spanish_CS_AS_KS",
            "Modern_Spanish_CS_AS_KS_WS",
            "Polish_BIN",
            "Polish_BIN2",
            "Polish_CI_AI",
            "Polish_CI_AI_WS",
            "Polish_CI_AI_KS",
            "Polish_CI_AI_KS_WS",
            "Polish_CI_AS",
            "Polish_CI_AS_WS",
            "Polish_CI_AS_KS",
            "Polish_CI_AS_KS_WS",
            "Polish_CS_AI",
            "Polish_CS_AI_WS",
            "Polish_CS_AI_KS",
            "Polish_CS_AI_KS_WS",
            "Polish_CS_AS",
            "Polish_CS_AS_WS",
            "Polish_CS_AS_KS",
            "Polish_CS_AS_KS_WS",
            "Romanian_BIN",
            "Romanian_BIN2",
            "Romanian_CI_AI",
            "Romanian_CI_AI_WS",
            "Romanian_CI_AI_KS",
            "Romanian_CI_AI_KS_WS",
            "Romanian_CI_AS",
            "Romanian_CI_AS_WS",
            "Romanian_CI_AS_KS",
            "Romanian_CI_AS_KS_WS",
            "Romanian_CS_AI",
            "Romanian_CS_AI_WS",
            "Romanian_CS_AI_KS",
            "Romanian_CS_AI_KS_WS",
            "Romanian_CS_AS",
            "Romanian_CS_AS_WS",
            "Romanian_CS_AS_KS",
            "Romanian_CS_AS_KS_WS",
            "Slovak_BIN",
            "Slovak_BIN2",
            "Slovak_CI_AI",
            "Slovak_CI_AI_WS",
            "Slovak_CI_AI_KS",
            "Slovak_CI_AI_KS_WS",
            "Slovak_CI_AS",
            "Slovak_CI_AS_WS",
            "Slovak_CI_AS_KS",
            "Slovak_CI_AS_KS_WS",
            "Slovak_CS_AI",
            "Slovak_CS_AI_WS",
            "Slovak_CS_AI_KS",
            "Slovak_CS_AI_KS_WS",
            "Slovak_CS_AS",
            "Slovak_CS_AS_WS",
            "Slovak_CS_AS_KS",
            "Slovak_CS_AS_KS_WS",
            "Slovenian_BIN",
            "Slovenian_BIN2",
            "Slovenian_CI_AI",
            "Slovenian_CI_AI_WS",
            "Slovenian_CI_AI_KS",
            "Slovenian_CI_AI_KS_WS",
            "Slovenian_CI_AS",
            "Slovenian_CI_AS_WS",
            "Slovenian_CI_AS_KS",
            "Slovenian_CI_AS_KS_WS",
            "Slovenian_CS_AI",
            "Slovenian_CS_AI_WS",
            "Slovenian_CS_AI_KS",
            "Slovenian_CS_AI_KS_WS",
            "Slovenian_CS_AS",
            "Slovenian_CS_AS_WS",
            "Slovenian_CS_AS_KS",
            "Slovenian_CS_AS_KS_WS",
            "Syriac_90_BIN",
            "Syriac_90_BIN2",
            "Syriac_90_CI_AI",
            "Syriac_90_CI_AI_WS",
            "Syriac_90_CI_AI_KS",
            "Syriac_90_CI_AI_KS_WS",
            "Syriac_90_CI_AS",
            "Syriac_90_CI_AS_WS",
            "Syriac_90_CI_AS_KS",
            "Syriac_90_CI_AS_KS_WS",
            "Syriac_90_CS_AI",
            "Syriac_90_CS_AI_WS",
            "Syriac_90_CS_AI_KS",
            "Syriac_90_CS_AI_KS_WS",
            "Syriac_90_CS_AS",
            "Syriac_90_CS_AS_WS",
            "Syriac_90_CS_AS_KS",
            "Syriac_90_CS_AS_KS_WS",
            "Tatar_90_BIN",
            "Tatar_90_BIN2",
            "Tatar_90_CI_AI",
            "Tatar_90_CI_AI_WS",
            "Tatar_90_CI_AI_KS",
            "Tatar_90_CI_AI_KS_WS",
            "Tatar_90_CI_AS",
            "Tatar_90_CI_AS_WS",
            "Tatar_90_CI_AS_KS",
            "Tatar_90_CI_AS_KS_WS",
            "Tatar_90_CS_AI",
            "Tatar_90_CS_AI_WS",
            "Tatar_90_CS_AI_KS",
            "Tatar_90_CS_AI_KS_WS",
            "Tatar_90_CS_AS",
            "Tatar_90_CS_AS_WS",
            "Tatar_90_CS_AS_KS",
            "Tatar_90_CS_AS_KS_WS",
            "Thai_BIN",
            "Thai_BIN2",
            "Thai_CI_AI",
            "Thai_CI_AI_WS",
            "Thai_CI_AI_KS",
            "Thai_CI_AI_KS_WS",
            "Thai_CI_AS",
            "Thai_CI_AS_WS",
            "Thai_CI_AS_KS",
            "Thai_CI_AS_KS_WS",
            "Thai_CS_AI",
            "Thai_CS_AI_WS",
            "Thai_CS_AI_KS",
            "Thai_CS_AI_KS_WS",
            "Thai_CS_AS",
            "Thai_CS_AS_WS",
            "Thai_CS_AS_KS",
            "Thai_CS_AS_KS_WS",
            "Traditional_Spanish_BIN",
            "Traditional_Spanish_BIN2",
            "Traditional_Spanish_CI_AI",
            "Traditional_Spanish_CI_AI_WS",
            "Traditional_Spanish_CI_AI_KS",
            "Traditional_Spanish_CI_AI_KS_WS",
            "Traditional_Spanish_CI_AS",
            "Traditional_Spanish_CI_AS_WS",
            "Traditional_Spanish_CI_AS_KS",
            "Traditional_Spanish_CI_AS_KS_WS",
            "Traditional_Spanish_CS_AI",
            "Traditional_Spanish_CS_AI_WS",
            "Traditional_Spanish_CS_AI_KS",
            "Traditional_Spanish_CS_AI_KS_WS",
            "Traditional_Spanish_CS_AS",
            "Traditional_Spanish_CS_AS_WS",
            "Traditional_Spanish_CS_AS_KS",
            "Traditional_Spanish_CS_AS_KS_WS",
            "Turkish_BIN",
            "Turkish_BIN2",
            "Turkish_CI_AI",
            "Turkish_CI_AI_WS",
            "Turkish_CI_AI_KS",
            "Turkish_CI_AI_KS_WS",
            "Turkish_CI_AS",
            "Turkish_CI_AS_WS",
            "Turkish_CI_AS_KS",
            "Turkish_CI_AS_KS_WS",
            "Turkish_CS_AI",
            "Turkish_CS_AI_WS",
            "Turkish_CS_AI_KS",
            "Turkish_CS_AI_KS_WS",
            "Turkish_CS_AS",
            "Turkish_CS_AS_WS",
            "Turkish_CS_AS_KS",
            "Turkish_CS_AS_KS_WS",
            "Ukrainian_BIN",
            "Ukrainian_BIN2",
            "Ukrainian_CI_AI",
            "Ukrainian_CI_AI_WS",
            "Ukrainian_CI_AI_KS",
            "Ukrainian_CI_AI_KS_WS",
            "Ukrainian_CI_AS",
            "Ukrainian_CI_AS_WS",
            "Ukrainian_CI_AS_KS",
            "Ukrainian_CI_AS_KS_WS",
            "Ukrainian_CS_AI",
            "Ukrainian_CS_AI_WS",
            "Ukrainian_CS_AI_KS",
            "Ukrainian_CS_AI_KS_WS",
            "Ukrainian_CS_AS",
            "Ukrainian_CS_AS_WS",
            "Ukrainian_CS_AS_KS",
            "Ukrainian_CS_AS_KS_WS",
            "Uzbek_Latin_90_BIN",
            "Uzbek_Latin_90_BIN2",
            "Uzbek_Latin_90_CI_AI",
            "Uzbek_Latin_90_CI_AI_WS",
            "Uzbek_Latin_90_CI_AI_KS",
            "Uzbek_Latin_90_CI_AI_KS_WS",
            "Uzbek_Latin_90_CI_AS",
            "Uzbek_Latin_90_CI_AS_WS",
            "Uzbek_Latin_90_CI_AS_KS",
            "Uzbek_Latin_90_CI_AS_KS_WS",
            "Uzbek_Latin_90_CS_AI",
            "Uzbek_Latin_90_CS_AI_WS",
            "Uzbek_Latin_90_CS_AI_KS",
            "Uzbek_Latin_90_CS_AI_KS_WS",
            "Uzbek_Latin_90_CS_AS",
            "Uzbek_Latin_90_CS_AS_WS",
            "Uzbek_Latin_90_CS_AS_KS",
            "Uzbek_Latin_90_CS_AS_KS_WS",
            "Vietnamese_BIN",
            "Vietnamese_BIN2",
            "Vietnamese_CI_AI",
            "Vietnamese_CI_AI_WS",
            "Vietnamese_CI_AI_KS",
            "Vietnamese_CI_AI_KS_WS",
            "Vietnamese_CI_AS",
            "Vietnamese_CI_AS_WS",
            "Vietnamese_CI_AS_KS",
            "Vietnamese_CI_AS_KS_WS",
            "Vietnamese_CS_AI",
            "Vietnamese_CS_AI_WS",
            "Vietnamese_CS_AI_KS",
            "Vietnamese_CS_AI_KS_WS",
            "Vietnamese_CS_AS",
            "Vietnamese_CS_AS_WS",
            "Vietnamese_CS_AS_KS",
            "Vietnamese_CS_AS_KS_WS"
        };

        /// <summary>
        /// Suffixes appended by all four generators: "_BIN" plus the 16 combinations of CI/CS,
        /// AI/AS, optional KS and optional WS, 17 in all. Joining is plain concatenation, so every
        /// ending starts with its own underscore; "Thai" + "_CI_AS_KS" gives "Thai_CI_AS_KS". The
        /// order of entries has no effect on the output because the result is sorted later.
        /// </summary>
        private static readonly string[] collationEndings2000 =
        {
            "_BIN",
            "_CI_AI",
            "_CS_AI",
            "_CI_AS",
            "_CS_AS",
            "_CI_AI_KS",
            "_CS_AI_KS",
            "_CI_AS_KS",
            "_CS_AS_KS",
            "_CI_AI_WS",
            "_CS_AI_WS",
            "_CI_AS_WS",
            "_CS_AS_WS",
            "_CI_AI_KS_WS",
            "_CS_AI_KS_WS",
            "_CI_AS_KS_WS",
            "_CS_AS_KS_WS"
        };

        /// <summary>
        /// A single suffix, "_BIN2". SS2K5Collations, SS2K8Collations and SS2K12Collations append
        /// it, but SS2KCollations does not, so version 8 has no "_BIN2" names apart from any in
        /// SQL_COLLATIONS. Version 9 therefore gets 17 + 1 = 18 names for each language prefix.
        /// </summary>
        private static readonly string[] collationEndings2005 =
        {
            "_BIN2"
        };

        /// <summary>
        /// The sixteen "_100_" case, accent, kana and width combinations, used by SS2K8Collations
        /// and SS2K12Collations. There is no "_100_BIN" form here, so binary names for these
        /// versions come only from the "_BIN" and "_BIN2" entries in the other tables. Version 10
        /// gets 17 + 1 + 16 = 34 names for each prefix.
        /// </summary>
        private static readonly string[] collationEndings2008 =
        {
            "_100_CI_AI",
            "_100_CS_AI",
            "_100_CI_AS",
            "_100_CS_AS",
            "_100_CI_AI_KS",
            "_100_CS_AI_KS",
            "_100_CI_AS_KS",
            "_100_CS_AS_KS",
            "_100_CI_AI_WS",
            "_100_CS_AI_WS",
            "_100_CI_AS_WS",
            "_100_CS_AS_WS",
            "_100_CI_AI_KS_WS",
            "_100_CS_AI_KS_WS",
            "_100_CI_AS_KS_WS",
            "_100_CS_AS_KS_WS"
        };

        /// <summary>
        /// The same sixteen "_100_" combinations with "_SC" added, used only by SS2K12Collations.
        /// Version 11 therefore gets 17 + 1 + 16 + 16 = 50 names for each named entry of
        /// s_Langs2012. For example, "Welsh" yields "Welsh_BIN" and "Welsh_BIN2", and the last
        /// table adds "Welsh_100_CS_AS_KS_WS_SC".
        /// </summary>
        private static readonly string[] collationEndings2012 =
        {
            "_100_CI_AI_SC",
            "_100_CS_AI_SC",
            "_100_CI_AS_SC",
            "_100_CS_AS_SC",
            "_100_CI_AI_KS_SC",
            "_100_CS_AI_KS_SC",
            "_100_CI_AS_KS_SC",
            "_100_CS_AS_KS_SC",
            "_100_CI_AI_WS_SC",
            "_100_CS_AI_WS_SC",
            "_100_CI_AS_WS_SC",
            "_100_CS_AS_WS_SC",
            "_100_CI_AI_KS_WS_SC",
            "_100_CS_AI_KS_WS_SC",
            "_100_CI_AS_KS_WS_SC",
            "_100_CS_AS_KS_WS_SC"
        };

        /// <summary>
        /// Returns every collation name for major version sqlv, plus the "&lt;server default&gt;"
        /// entry, as a new array sorted by the default string comparer. The list is rebuilt on
        /// every call, with nothing cached. Each caller gets its own array and can change it
        /// without affecting later calls. For example, sqlv 8 gives the SS2KCollations names such
        /// as "Arabic_BIN" and "Arabic_CI_AI", plus every SQL_COLLATIONS entry, plus the
        /// placeholder, all in one sorted sequence. An unlisted value such as 12 or 0 still returns
        /// a full list: the BACKWARDS_COLLATIONS names plus the SQL_ names.
        /// </summary>
        internal static string[] GetCollations(int sqlv)
        {
            // A fresh list per call, so the insert and sort below never touch the static tables.
            List<string> arr = CollationsForServer(sqlv);

            // The insert happens before sorting, so index 0 holds the placeholder only for a
            // moment. Its final position is wherever the comparer places "<server default>" among
            // the other names, so callers should find it by value, not by position.
            arr.Insert(0, "<server default>");
            // List<string>.Sort() with no argument uses Comparer<string>.Default, which compares
            // by the current culture's rules. The interleaving of "SQL_" names with generated
            // names can therefore depend on culture. Nothing removes duplicates, so any name
            // produced twice stays in the result, and the sort places the copies next to each
            // other.
            arr.Sort();

            // ToArray copies the list into a new array; the list itself goes out of scope here.
            return arr.ToArray();
        }

        /// <summary>
        /// Chooses the name source by exact version number and always appends SQL_COLLATIONS.
        /// Versions 8 to 11 get names generated from prefix tables and endings. Any other value
        /// gets a copy of the precomputed BACKWARDS_COLLATIONS. The returned list is newly created
        /// in every branch, which is what lets GetCollations insert into it and sort it.
        /// </summary>
        private static List<string> CollationsForServer(int sqlv)
        {
            List<string> arr;

            // Only the exact integers 8, 9, 10 and 11 select a generator. Zero, negative numbers
            // and anything above 11 fall through to default without an error.
            switch (sqlv)
            {
                case 8:
                    arr = SS2KCollations();
                    break;
                case 9:
                    arr = SS2K5Collations();
                    break;
                case 10:
                    arr = SS2K8Collations();
                    break;
                case 11:
                    arr = SS2K12Collations();
                    break;
                default:
                    // A copy is needed here. Appending SQL_COLLATIONS, and then inserting and
                    // sorting in GetCollations, would otherwise change the shared static list.
                    // Each later fallback call would then see the SQL_ names and placeholders
                    // again, piling up duplicates.
                    arr = new List<string>(BACKWARDS_COLLATIONS);
                    break;
            }

            // Runs after every branch, so the SQL_ names are present for all version numbers. In
            // the fallback branch this adds to the copy, never to BACKWARDS_COLLATIONS itself.
            arr.AddRange(SQL_COLLATIONS);
            return arr;
        }

        /// <summary>
        /// Builds the version 8 names from s_Langs alone, using only collationEndings2000, so each
        /// named prefix yields 17 names and no "_BIN2" form. It is the only generator that changes
        /// a prefix's spelling, for the Georgian entry below. Entries whose m_Name is null or empty
        /// are skipped, and the flag is never read.
        /// </summary>
        private static List<string> SS2KCollations()
        {
            // 1000 is only the starting capacity; List<T> grows on its own if more names are
            // added, so the figure limits nothing.
            List<string> arr = new List<string>(1000);

            for(int lang = 0; lang < s_Langs.Length; lang++)
            {
                string langName;
                // Skips entries that have no name, so a parameterless table entry cannot produce
                // bare suffixes such as "_BIN" in the output.
                if (!string.IsNullOrEmpty(s_Langs[lang].m_Name))
                {
                    langName = s_Langs[lang].m_Name;
                    // The == test on strings is ordinal and case-sensitive. Only this exact
                    // spelling is rewritten, and only in this generator. Version 8 gets
                    // "Georgian_Modern_sort_BIN" and so on, while versions 9 and 10, which read
                    // the same s_Langs entry, emit "Georgian_Modern_Sort_BIN" unchanged. Anything
                    // that compares these names to server output must keep that difference in
                    // mind.
                    if (langName == "Georgian_Modern_Sort")
                    {
                        langName = "Georgian_Modern_sort";
                    }

                    // Appends all 17 endings to the prefix. For example, "Thai" yields "Thai_BIN",
                    // "Thai_CI_AI", through "Thai_CS_AS_KS_WS".
                    foreach (string endin in collationEndings2000)
                    {
                        arr.Add(langName + endin);
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Builds the version 9 names from s_Langs followed by s_Langs2005, adding
        /// collationEndings2000 and then collationEndings2005, which gives 18 names per named
        /// prefix. The flag is not read, so prefixes are used exactly as stored, and the Georgian
        /// entry keeps its capital S here. A prefix that appeared in both tables would be listed
        /// twice, because nothing removes duplicates.
        /// </summary>
        private static List<string> SS2K5Collations()
        {
            List<string> arr = new List<string>(1000);
            // One index covers both tables back to back. The bound is the sum of their lengths, so
            // an index past the first table continues into the second.
            for (int lang = 0; lang < (s_Langs.Length + s_Langs2005.Length); lang++)
            {
                // Maps the shared index onto the right table. If s_Langs has N entries, index N-1
                // reads the last s_Langs entry and index N reads s_Langs2005[0], "Japanese_90".
                // The subtraction keeps the second table's index between 0 and its length minus 1,
                // because the loop bound stops at the combined length.
                string langName = (lang < s_Langs.Length ? s_Langs[lang].m_Name : s_Langs2005[lang - s_Langs.Length].m_Name);

                // The same skip as in the other generators: entries with a null or empty name add
                // nothing.
                if (!string.IsNullOrEmpty(langName))
                {
                    // 17 names from the shared endings, for example "Syriac_90_CI_AS".
                    foreach (string endin in collationEndings2000)
                    {
                        arr.Add(langName + endin);
                    }
                    // Adds the single "_BIN2" form, for example "Syriac_90_BIN2", giving 18 names
                    // per prefix in total.
                    foreach (string endin in collationEndings2005)
                    {
                        arr.Add(langName + endin);
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Builds the version 10 names from s_Langs followed by s_Langs2008, adding three ending
        /// tables for 34 names per named prefix. Unlike SS2K5Collations, it reads the flag on
        /// s_Langs2008 entries and appends "_90" when it is true. It uses the same combined-index
        /// scheme as SS2K5Collations: indexes below s_Langs.Length read the base table and the rest
        /// read the second table.
        /// </summary>
        private static List<string> SS2K8Collations()
        {
            List<string> arr = new List<string>(1000);
            // The loop bound is the sum of both table lengths, as in SS2K5Collations, so the
            // second table is reached by continuing the same index.
            for (int lang = 0; lang < (s_Langs.Length + s_Langs2008.Length); lang++)
            {
                // With N base entries, index N reads s_Langs2008[0], ("Japanese", true), and index
                // N+15 reads ("Mohawk", false).
                string langName = (lang < s_Langs.Length ? s_Langs[lang].m_Name : s_Langs2008[lang - s_Langs.Length].m_Name);

                if (!string.IsNullOrEmpty(langName))
                {
                    // The flag is checked only for second-table entries. Base entries keep their
                    // names even though s_Langs also stores a flag, so setting true in s_Langs
                    // would have no effect here.
                    if (lang >= s_Langs.Length)
                    {
                        // Adds "_90" only when the flag is true. For example, ("Korean", true)
                        // becomes "Korean_90", so "Korean_90_BIN2" is emitted. ("Urdu", false)
                        // stays "Urdu". The suffix is added once per entry, before any endings.
                        langName += (s_Langs2008[lang - s_Langs.Length].m_Overriden ? "_90" : "");
                    }
                    // The 17 shared endings, for example "Korean_90_CI_AS" or "Urdu_CS_AI".
                    foreach (string endin in collationEndings2000)
                    {
                        arr.Add(langName + endin);
                    }
                    // The "_BIN2" form, for example "Urdu_BIN2".
                    foreach (string endin in collationEndings2005)
                    {
                        arr.Add(langName + endin);
                    }
                    // The 16 "_100_" endings. For example, "Urdu" gains "Urdu_100_CI_AI" through
                    // "Urdu_100_CS_AS_KS_WS", bringing the prefix to 34 names. The order of these
                    // three loops does not matter, because GetCollations sorts the result.
                    foreach (string endin in collationEndings2008)
                    {
                        arr.Add(langName + endin);
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Builds the version 11 names from s_Langs2012 alone, adding all four ending tables for 50
        /// names per named prefix. Because s_Langs is not read, this version's language set is
        /// decided entirely by s_Langs2012. The "_90" logic from SS2K8Collations is repeated here,
        /// but every entry in s_Langs2012 has a false flag, so prefixes come out exactly as stored.
        /// For example, "Tatar_90" and "Tatar" give two separate 50-name families.
        /// </summary>
        private static List<string> SS2K12Collations()
        {
            List<string> arr = new List<string>(1000);
            // A plain index over one table; no offset arithmetic is needed, unlike the two
            // generators before this one.
            for (int lang = 0; lang < s_Langs2012.Length; lang++)
            {
                // Reads the entry once so that its name and flag come from the same element.
                Collation coll = s_Langs2012[lang];
                string langName = coll.m_Name;

                // Entries with a null or empty name are skipped, as in the other generators.
                if (!string.IsNullOrEmpty(langName))
                {
                    // Appends "_90" only if the entry's flag is true. With the table as shown this
                    // adds nothing, but setting a flag would rename that entry's whole family, for
                    // example "Welsh" to "Welsh_90".
                    langName += (coll.m_Overriden ? "_90" : "");
                    // The 17 shared endings, for example "Welsh_CI_AS".
                    foreach (string endin in collationEndings2000)
                    {
                        arr.Add(langName + endin);
                    }
                    // The "_BIN2" form, for example "Welsh_BIN2".
                    foreach (string endin in collationEndings2005)
                    {
                        arr.Add(langName + endin);
                    }
                    // The 16 "_100_" endings, for example "Welsh_100_CI_AS".
                    foreach (string endin in collationEndings2008)
                    {
                        arr.Add(langName + endin);
                    }
                    // The 16 "_SC" endings, for example "Welsh_100_CI_AS_SC", bringing each prefix
                    // to 50 names.
                    foreach (string endin in collationEndings2012)
                    {
                        arr.Add(langName + endin);
                    }
                }
            }
            // Returns the names in table order. Sorting and the placeholder are added later by
            // GetCollations, and the SQL_ names by CollationsForServer.
            return arr;
        }
    }
}
