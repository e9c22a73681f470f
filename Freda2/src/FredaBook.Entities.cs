using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ionic.Zip;
using System.Xml.Serialization;
#if WINRT
using Windows.Storage;
using Windows.ApplicationModel;
using SystemIOFile=System.IO.File;
#else
using System.Windows.Forms;

#endif

namespace Freda2
{
	public partial class FredaBook
	{
		/// <summary>
		/// Translate an entity into a character or character string
		/// Reference: http://www.w3.org/TR/REC-html40/sgml/entities.html
		/// </summary>
		public static string TranslateEntity(StringBuilder entity)
		{
			if(entity.ToString().CompareTo("#34")==0) { return("\""); }
			if(entity.ToString().CompareTo("#39")==0) { return("'"); }
			if(entity.ToString().CompareTo("#38")==0) { return("&"); }
			if(entity.ToString().CompareTo("#60")==0) { return("<"); }
			if(entity.ToString().CompareTo("#62")==0) { return(">"); }
			if(entity.ToString().CompareTo("quot")==0) { return("\""); /* quotation mark  */}
			if(entity.ToString().CompareTo("apos")==0) { return("'"); /* apostrophe  */}
			if(entity.ToString().CompareTo("amp")==0) { return("&"); /* ampersand  */}
			if(entity.ToString().CompareTo("lt")==0) { return("<"); /* less-than sign */}
			if(entity.ToString().CompareTo("gt")==0) { return(">"); /* greater-than sign */}
			if(entity.ToString().CompareTo("#8211")==0) { return("–"); /* en dash,U+2013 ISOpub */}
			if(entity.ToString().CompareTo("#8212")==0) { return("—"); /* em dash,U+2014 ISOpub */}
			if(entity.ToString().CompareTo("#8216")==0) { return("‘"); /* left single quotation mark,U+2018 ISOnum */}
			if(entity.ToString().CompareTo("#8217")==0) { return("’"); /* right single quotation mark,U+2019 ISOnum */}
			if(entity.ToString().CompareTo("#8218")==0) { return("‚"); /* single low-9 quotation mark,U+201A NEW */}
			if(entity.ToString().CompareTo("#8220")==0) { return("“"); /* left double quotation mark,U+201C ISOnum */}
			if(entity.ToString().CompareTo("#8221")==0) { return("”"); /* right double quotation mark,U+201D ISOnum */}
			if(entity.ToString().CompareTo("#8222")==0) { return("„"); /* double low-9 quotation mark,U+201E NEW */}
			if(entity.ToString().CompareTo("#8242")==0) { return("′"); /* prime = minutes = feet,U+2032 ISOtech */}
			if(entity.ToString().CompareTo("#8243")==0) { return("″"); /* double prime = seconds = inches,U+2033 ISOtech */}
			if(entity.ToString().CompareTo("euro")==0) { return("€"); }
			if(entity.ToString().CompareTo("#173")==0) { return(""); /* soft hyphen = discretionary hyphen,U+00AD ISOnum */}
			if(entity.ToString().CompareTo("nbsp")==0) { return(" "); /* no-break space = non-breaking space,U+00A0 ISOnum */}
			if(entity.ToString().CompareTo("#160")==0) { return(" "); /* no-break space = non-breaking space,U+00A0 ISOnum */}
			if(entity.ToString().CompareTo("#161")==0) { return("¡"); /* inverted exclamation mark, U+00A1 ISOnum */}
			if(entity.ToString().CompareTo("#162")==0) { return("¢"); /* cent sign,U+00A2 ISOnum */}
			if(entity.ToString().CompareTo("#163")==0) { return("£"); /* pound sign,U+00A3 ISOnum */}
			if(entity.ToString().CompareTo("#164")==0) { return("¤"); /* currency sign,U+00A4 ISOnum */}
			if(entity.ToString().CompareTo("#165")==0) { return("¥"); /* yen sign = yuan sign,U+00A5 ISOnum */}
			if(entity.ToString().CompareTo("#166")==0) { return("¦"); /* broken bar = broken vertical bar, U+00A6 ISOnum */}
			if(entity.ToString().CompareTo("#167")==0) { return("§"); /* section sign,U+00A7 ISOnum */}
			if(entity.ToString().CompareTo("#168")==0) { return("¨"); /* diaeresis = spacing diaeresis,U+00A8 ISOdia */}
			if(entity.ToString().CompareTo("#169")==0) { return("©"); /* copyright sign, U+00A9 ISOnum */}
			if(entity.ToString().CompareTo("#170")==0) { return("ª"); /* feminine ordinal indicator, U+00AA ISOnum */}
			if(entity.ToString().CompareTo("#171")==0) { return("«"); /* left-pointing double angle quotation mark = left pointing guillemet, U+00AB ISOnum */}
			if(entity.ToString().CompareTo("#172")==0) { return("¬"); /* not sign, U+00AC ISOnum */}
			if(entity.ToString().CompareTo("#174")==0) { return("®"); /* registered sign = registered trade mark sign, U+00AE ISOnum */}
			if(entity.ToString().CompareTo("#8224")==0) { return("†"); /* dagger, U+2020 ISOpub */}
			if(entity.ToString().CompareTo("#8225")==0) { return("‡"); /* double dagger, U+2021 ISOpub */}
			if(entity.ToString().CompareTo("#8226")==0) { return("•"); /* bullet = black small circle, U+2022 ISOpub */}
			if(entity.ToString().CompareTo("#8230")==0) { return("…"); /* horizontal ellipsis = three dot leader, U+2026 ISOpub  */}
			if(entity.ToString().CompareTo("#8240")==0) { return("‰"); /* per mille sign, U+2030 ISOtech */}
			if(entity.ToString().CompareTo("#175")==0) { return("¯"); /* macron = spacing macron = overline = APL overbar, U+00AF ISOdia */}
			if(entity.ToString().CompareTo("#176")==0) { return("°"); /* degree sign, U+00B0 ISOnum */}
			if(entity.ToString().CompareTo("#177")==0) { return("±"); /* plus-minus sign = plus-or-minus sign, U+00B1 ISOnum */}
			if(entity.ToString().CompareTo("#178")==0) { return("²"); /* superscript two = superscript digit two = squared, U+00B2 ISOnum */}
			if(entity.ToString().CompareTo("#179")==0) { return("³"); /* superscript three = superscript digit three = cubed, U+00B3 ISOnum */}
			if(entity.ToString().CompareTo("#180")==0) { return("´"); /* acute accent = spacing acute, U+00B4 ISOdia */}
			if(entity.ToString().CompareTo("#181")==0) { return("µ"); /* micro sign, U+00B5 ISOnum */}
			if(entity.ToString().CompareTo("#182")==0) { return("¶"); /* pilcrow sign = paragraph sign, U+00B6 ISOnum */}
			if(entity.ToString().CompareTo("#183")==0) { return("·"); /* middle dot = Georgian comma = Greek middle dot, U+00B7 ISOnum */}
			if(entity.ToString().CompareTo("#184")==0) { return("¸"); /* cedilla = spacing cedilla, U+00B8 ISOdia */}
			if(entity.ToString().CompareTo("#185")==0) { return("¹"); /* superscript one = superscript digit one, U+00B9 ISOnum */}
			if(entity.ToString().CompareTo("#186")==0) { return("º"); /* masculine ordinal indicator, U+00BA ISOnum */}
			if(entity.ToString().CompareTo("#187")==0) { return("»"); /* right-pointing double angle quotation mark = right pointing guillemet, U+00BB ISOnum */}
			if(entity.ToString().CompareTo("#188")==0) { return("¼"); /* vulgar fraction one quarter = fraction one quarter, U+00BC ISOnum */}
			if(entity.ToString().CompareTo("#189")==0) { return("½"); /* vulgar fraction one half = fraction one half, U+00BD ISOnum */}
			if(entity.ToString().CompareTo("#190")==0) { return("¾"); /* vulgar fraction three quarters = fraction three quarters, U+00BE ISOnum */}
			if(entity.ToString().CompareTo("#191")==0) { return("¿"); /* inverted question mark = turned question mark, U+00BF ISOnum */}
			if(entity.ToString().CompareTo("#215")==0) { return("×"); /* multiplication sign, U+00D7 ISOnum */}
			if(entity.ToString().CompareTo("#247")==0) { return("÷"); /* division sign, U+00F7 ISOnum */}
			if(entity.ToString().CompareTo("iexcl")==0) { return("¡"); /* inverted exclamation mark, U+00A1 ISOnum */}
			if(entity.ToString().CompareTo("cent")==0) { return("¢"); /* cent sign, U+00A2 ISOnum */}
			if(entity.ToString().CompareTo("pound")==0) { return("£"); /* pound sign, U+00A3 ISOnum */}
			if(entity.ToString().CompareTo("curren")==0) { return("¤"); /* currency sign, U+00A4 ISOnum */}
			if(entity.ToString().CompareTo("yen")==0) { return("¥"); /* yen sign = yuan sign, U+00A5 ISOnum */}
			if(entity.ToString().CompareTo("brvbar")==0) { return("¦"); /* broken bar = broken vertical bar, U+00A6 ISOnum */}
			if(entity.ToString().CompareTo("sect")==0) { return("§"); /* section sign, U+00A7 ISOnum */}
			if(entity.ToString().CompareTo("uml")==0) { return("¨"); /* diaeresis = spacing diaeresis, U+00A8 ISOdia */}
			if(entity.ToString().CompareTo("copy")==0) { return("©"); /* copyright sign, U+00A9 ISOnum */}
			if(entity.ToString().CompareTo("ordf")==0) { return("ª"); /* feminine ordinal indicator, U+00AA ISOnum */}
			if(entity.ToString().CompareTo("laquo")==0) { return("«"); /* left-pointing double angle quotation mark = left pointing guillemet, U+00AB ISOnum */}
			if(entity.ToString().CompareTo("not")==0) { return("¬"); /* not sign = angled dash, U+00AC ISOnum */}
			if(entity.ToString().CompareTo("shy")==0) { return("\u00AD"); /* soft hyphen = discretionary hyphen, U+00AD ISOnum */}
			if(entity.ToString().CompareTo("reg")==0) { return("®"); /* registered sign = registered trade mark sign, U+00AE ISOnum */}
			if(entity.ToString().CompareTo("macr")==0) { return("¯"); /* macron = spacing macron = overline = APL overbar, U+00AF ISOdia */}
			if(entity.ToString().CompareTo("deg")==0) { return("°"); /* degree sign, U+00B0 ISOnum */}
			if(entity.ToString().CompareTo("plusmn")==0) { return("±"); /* plus-minus sign = plus-or-minus sign, U+00B1 ISOnum */}
			if(entity.ToString().CompareTo("sup2")==0) { return("²"); /* superscript two = superscript digit two = squared, U+00B2 ISOnum */}
			if(entity.ToString().CompareTo("sup3")==0) { return("³"); /* superscript three = superscript digit three = cubed, U+00B3 ISOnum */}
			if(entity.ToString().CompareTo("acute")==0) { return("´"); /* acute accent = spacing acute, U+00B4 ISOdia */}
			if(entity.ToString().CompareTo("micro")==0) { return("µ"); /* micro sign, U+00B5 ISOnum */}
			if(entity.ToString().CompareTo("para")==0) { return("¶"); /* pilcrow sign = paragraph sign, U+00B6 ISOnum */}
			if(entity.ToString().CompareTo("middot")==0) { return("·"); /* middle dot = Georgian comma = Greek middle dot, U+00B7 ISOnum */}
			if(entity.ToString().CompareTo("cedil")==0) { return("¸"); /* cedilla = spacing cedilla, U+00B8 ISOdia */}
			if(entity.ToString().CompareTo("sup1")==0) { return("¹"); /* superscript one = superscript digit one, U+00B9 ISOnum */}
			if(entity.ToString().CompareTo("ordm")==0) { return("º"); /* masculine ordinal indicator, U+00BA ISOnum */}
			if(entity.ToString().CompareTo("raquo")==0) { return("»"); /* right-pointing double angle quotation mark = right pointing guillemet, U+00BB ISOnum */}
			if(entity.ToString().CompareTo("frac14")==0) { return("¼"); /* vulgar fraction one quarter = fraction one quarter, U+00BC ISOnum */}
			if(entity.ToString().CompareTo("frac12")==0) { return("½"); /* vulgar fraction one half = fraction one half, U+00BD ISOnum */}
			if(entity.ToString().CompareTo("frac34")==0) { return("¾"); /* vulgar fraction three quarters = fraction three quarters, U+00BE ISOnum */}
			if(entity.ToString().CompareTo("iquest")==0) { return("¿"); /* inverted question mark = turned question mark, U+00BF ISOnum */}
			if(entity.ToString().CompareTo("times")==0) { return("×"); /* multiplication sign, U+00D7 ISOnum */}
			if(entity.ToString().CompareTo("divide")==0) { return("÷"); /* division sign, U+00F7 ISOnum */}
			if(entity.ToString().CompareTo("#192")==0) { return("À"); /* latin capital letter A with grave = latin capital letter A grave, U+00C0 ISOlat1 */}
			if(entity.ToString().CompareTo("#193")==0) { return("Á"); /* latin capital letter A with acute, U+00C1 ISOlat1 */}
			if(entity.ToString().CompareTo("#194")==0) { return("Â"); /* latin capital letter A with circumflex, U+00C2 ISOlat1 */}
			if(entity.ToString().CompareTo("#195")==0) { return("Ã"); /* latin capital letter A with tilde, U+00C3 ISOlat1 */}
			if(entity.ToString().CompareTo("#196")==0) { return("Ä"); /* latin capital letter A with diaeresis, U+00C4 ISOlat1 */}
			if(entity.ToString().CompareTo("#197")==0) { return("Å"); /* latin capital letter A with ring above = latin capital letter A ring, U+00C5 ISOlat1 */}
			if(entity.ToString().CompareTo("#198")==0) { return("Æ"); /* latin capital letter AE = latin capital ligature AE, U+00C6 ISOlat1 */}
			if(entity.ToString().CompareTo("#199")==0) { return("Ç"); /* latin capital letter C with cedilla, U+00C7 ISOlat1 */}
			if(entity.ToString().CompareTo("#200")==0) { return("È"); /* latin capital letter E with grave, U+00C8 ISOlat1 */}
			if(entity.ToString().CompareTo("#201")==0) { return("É"); /* latin capital letter E with acute, U+00C9 ISOlat1 */}
			if(entity.ToString().CompareTo("#202")==0) { return("Ê"); /* latin capital letter E with circumflex, U+00CA ISOlat1 */}
			if(entity.ToString().CompareTo("#203")==0) { return("Ë"); /* latin capital letter E with diaeresis, U+00CB ISOlat1 */}
			if(entity.ToString().CompareTo("#204")==0) { return("Ì"); /* latin capital letter I with grave, U+00CC ISOlat1 */}
			if(entity.ToString().CompareTo("#205")==0) { return("Í"); /* latin capital letter I with acute, U+00CD ISOlat1 */}
			if(entity.ToString().CompareTo("#206")==0) { return("Î"); /* latin capital letter I with circumflex, U+00CE ISOlat1 */}
			if(entity.ToString().CompareTo("#207")==0) { return("Ï"); /* latin capital letter I with diaeresis, U+00CF ISOlat1 */}
			if(entity.ToString().CompareTo("#208")==0) { return("Ð"); /* latin capital letter ETH, U+00D0 ISOlat1 */}
			if(entity.ToString().CompareTo("#209")==0) { return("Ñ"); /* latin capital letter N with tilde, U+00D1 ISOlat1 */}
			if(entity.ToString().CompareTo("#210")==0) { return("Ò"); /* latin capital letter O with grave, U+00D2 ISOlat1 */}
			if(entity.ToString().CompareTo("#211")==0) { return("Ó"); /* latin capital letter O with acute, U+00D3 ISOlat1 */}
			if(entity.ToString().CompareTo("#212")==0) { return("Ô"); /* latin capital letter O with circumflex, U+00D4 ISOlat1 */}
			if(entity.ToString().CompareTo("#213")==0) { return("Õ"); /* latin capital letter O with tilde, U+00D5 ISOlat1 */}
			if(entity.ToString().CompareTo("#214")==0) { return("Ö"); /* latin capital letter O with diaeresis, U+00D6 ISOlat1 */}
			if(entity.ToString().CompareTo("#216")==0) { return("Ø"); /* latin capital letter O with stroke = latin capital letter O slash, U+00D8 ISOlat1 */}
			if(entity.ToString().CompareTo("#217")==0) { return("Ù"); /* latin capital letter U with grave, U+00D9 ISOlat1 */}
			if(entity.ToString().CompareTo("#218")==0) { return("Ú"); /* latin capital letter U with acute, U+00DA ISOlat1 */}
			if(entity.ToString().CompareTo("#219")==0) { return("Û"); /* latin capital letter U with circumflex, U+00DB ISOlat1 */}
			if(entity.ToString().CompareTo("#220")==0) { return("Ü"); /* latin capital letter U with diaeresis, U+00DC ISOlat1 */}
			if(entity.ToString().CompareTo("#221")==0) { return("Ý"); /* latin capital letter Y with acute, U+00DD ISOlat1 */}
			if(entity.ToString().CompareTo("#222")==0) { return("Þ"); /* latin capital letter THORN, U+00DE ISOlat1 */}
			if(entity.ToString().CompareTo("#223")==0) { return("ß"); /* latin small letter sharp s = ess-zed, U+00DF ISOlat1 */}
			if(entity.ToString().CompareTo("#224")==0) { return("à"); /* latin small letter a with grave = latin small letter a grave, U+00E0 ISOlat1 */}
			if(entity.ToString().CompareTo("#225")==0) { return("á"); /* latin small letter a with acute, U+00E1 ISOlat1 */}
			if(entity.ToString().CompareTo("#226")==0) { return("â"); /* latin small letter a with circumflex, U+00E2 ISOlat1 */}
			if(entity.ToString().CompareTo("#227")==0) { return("ã"); /* latin small letter a with tilde, U+00E3 ISOlat1 */}
			if(entity.ToString().CompareTo("#228")==0) { return("ä"); /* latin small letter a with diaeresis, U+00E4 ISOlat1 */}
			if(entity.ToString().CompareTo("#229")==0) { return("å"); /* latin small letter a with ring above = latin small letter a ring, U+00E5 ISOlat1 */}
			if(entity.ToString().CompareTo("#230")==0) { return("æ"); /* latin small letter ae = latin small ligature ae, U+00E6 ISOlat1 */}
			if(entity.ToString().CompareTo("#231")==0) { return("ç"); /* latin small letter c with cedilla, U+00E7 ISOlat1 */}
			if(entity.ToString().CompareTo("#232")==0) { return("è"); /* latin small letter e with grave, U+00E8 ISOlat1 */}
			if(entity.ToString().CompareTo("#233")==0) { return("é"); /* latin small letter e with acute, U+00E9 ISOlat1 */}
			if(entity.ToString().CompareTo("#234")==0) { return("ê"); /* latin small letter e with circumflex, U+00EA ISOlat1 */}
			if(entity.ToString().CompareTo("#235")==0) { return("ë"); /* latin small letter e with diaeresis, U+00EB ISOlat1 */}
			if(entity.ToString().CompareTo("#236")==0) { return("ì"); /* latin small letter i with grave, U+00EC ISOlat1 */}
			if(entity.ToString().CompareTo("#237")==0) { return("í"); /* latin small letter i with acute, U+00ED ISOlat1 */}
			if(entity.ToString().CompareTo("#238")==0) { return("î"); /* latin small letter i with circumflex, U+00EE ISOlat1 */}
			if(entity.ToString().CompareTo("#239")==0) { return("ï"); /* latin small letter i with diaeresis, U+00EF ISOlat1 */}
			if(entity.ToString().CompareTo("#240")==0) { return("ð"); /* latin small letter eth, U+00F0 ISOlat1 */}
			if(entity.ToString().CompareTo("#241")==0) { return("ñ"); /* latin small letter n with tilde, U+00F1 ISOlat1 */}
			if(entity.ToString().CompareTo("#242")==0) { return("ò"); /* latin small letter o with grave, U+00F2 ISOlat1 */}
			if(entity.ToString().CompareTo("#243")==0) { return("ó"); /* latin small letter o with acute, U+00F3 ISOlat1 */}
			if(entity.ToString().CompareTo("#244")==0) { return("ô"); /* latin small letter o with circumflex, U+00F4 ISOlat1 */}
			if(entity.ToString().CompareTo("#245")==0) { return("õ"); /* latin small letter o with tilde, U+00F5 ISOlat1 */}
			if(entity.ToString().CompareTo("#246")==0) { return("ö"); /* latin small letter o with diaeresis, U+00F6 ISOlat1 */}
			if(entity.ToString().CompareTo("#248")==0) { return("ø"); /* latin small letter o with stroke, = latin small letter o slash, U+00F8 ISOlat1 */}
			if(entity.ToString().CompareTo("#249")==0) { return("ù"); /* latin small letter u with grave, U+00F9 ISOlat1 */}
			if(entity.ToString().CompareTo("#250")==0) { return("ú"); /* latin small letter u with acute, U+00FA ISOlat1 */}
			if(entity.ToString().CompareTo("#251")==0) { return("û"); /* latin small letter u with circumflex, U+00FB ISOlat1 */}
			if(entity.ToString().CompareTo("#252")==0) { return("ü"); /* latin small letter u with diaeresis, U+00FC ISOlat1 */}
			if(entity.ToString().CompareTo("#253")==0) { return("ý"); /* latin small letter y with acute, U+00FD ISOlat1 */}
			if(entity.ToString().CompareTo("#254")==0) { return("þ"); /* latin small letter thorn, U+00FE ISOlat1 */}
			if(entity.ToString().CompareTo("#255")==0) { return("ÿ"); /* latin small letter y with diaeresis, U+00FF ISOlat1 */}
			if(entity.ToString().CompareTo("Agrave")==0) { return("À"); /* latin capital letter A with grave = latin capital letter A grave, U+00C0 ISOlat1 */}
			if(entity.ToString().CompareTo("Aacute")==0) { return("Á"); /* latin capital letter A with acute, U+00C1 ISOlat1 */}
			if(entity.ToString().CompareTo("Acirc")==0) { return("Â"); /* latin capital letter A with circumflex, U+00C2 ISOlat1 */}
			if(entity.ToString().CompareTo("Atilde")==0) { return("Ã"); /* latin capital letter A with tilde, U+00C3 ISOlat1 */}
			if(entity.ToString().CompareTo("Auml")==0) { return("Ä"); /* latin capital letter A with diaeresis, U+00C4 ISOlat1 */}
			if(entity.ToString().CompareTo("Aring")==0) { return("Å"); /* latin capital letter A with ring above = latin capital letter A ring,U+00C5 ISOlat1 */}
			if(entity.ToString().CompareTo("AElig")==0) { return("Æ"); /* latin capital letter AE = latin capital ligature AE, U+00C6 ISOlat1 */}
			if(entity.ToString().CompareTo("Ccedil")==0) { return("Ç"); /* latin capital letter C with cedilla, U+00C7 ISOlat1 */}
			if(entity.ToString().CompareTo("Egrave")==0) { return("È"); /* latin capital letter E with grave, U+00C8 ISOlat1 */}
			if(entity.ToString().CompareTo("Eacute")==0) { return("É"); /* latin capital letter E with acute, U+00C9 ISOlat1 */}
			if(entity.ToString().CompareTo("Ecirc")==0) { return("Ê"); /* latin capital letter E with circumflex, U+00CA ISOlat1 */}
			if(entity.ToString().CompareTo("Euml")==0) { return("Ë"); /* latin capital letter E with diaeresis, U+00CB ISOlat1 */}
			if(entity.ToString().CompareTo("Igrave")==0) { return("Ì"); /* latin capital letter I with grave, U+00CC ISOlat1 */}
			if(entity.ToString().CompareTo("Iacute")==0) { return("Í"); /* latin capital letter I with acute, U+00CD ISOlat1 */}
			if(entity.ToString().CompareTo("Icirc")==0) { return("Î"); /* latin capital letter I with circumflex, U+00CE ISOlat1 */}
			if(entity.ToString().CompareTo("Iuml")==0) { return("Ï"); /* latin capital letter I with diaeresis, U+00CF ISOlat1 */}
			if(entity.ToString().CompareTo("ETH")==0) { return("Ð"); /* latin capital letter ETH, U+00D0 ISOlat1 */}
			if(entity.ToString().CompareTo("Ntilde")==0) { return("Ñ"); /* latin capital letter N with tilde, U+00D1 ISOlat1 */}
			if(entity.ToString().CompareTo("Ograve")==0) { return("Ò"); /* latin capital letter O with grave, U+00D2 ISOlat1 */}
			if(entity.ToString().CompareTo("Oacute")==0) { return("Ó"); /* latin capital letter O with acute, U+00D3 ISOlat1 */}
			if(entity.ToString().CompareTo("Ocirc")==0) { return("Ô"); /* latin capital letter O with circumflex, U+00D4 ISOlat1 */}
			if(entity.ToString().CompareTo("Otilde")==0) { return("Õ"); /* latin capital letter O with tilde, U+00D5 ISOlat1 */}
			if(entity.ToString().CompareTo("Ouml")==0) { return("Ö"); /* latin capital letter O with diaeresis, U+00D6 ISOlat1 */}
			if(entity.ToString().CompareTo("Oslash")==0) { return("Ø"); /* latin capital letter O with stroke = latin capital letter O slash,U+00D8 ISOlat1 */}
			if(entity.ToString().CompareTo("Ugrave")==0) { return("Ù"); /* latin capital letter U with grave, U+00D9 ISOlat1 */}
			if(entity.ToString().CompareTo("Uacute")==0) { return("Ú"); /* latin capital letter U with acute, U+00DA ISOlat1 */}
			if(entity.ToString().CompareTo("Ucirc")==0) { return("Û"); /* latin capital letter U with circumflex, U+00DB ISOlat1 */}
			if(entity.ToString().CompareTo("Uuml")==0) { return("Ü"); /* latin capital letter U with diaeresis, U+00DC ISOlat1 */}
			if(entity.ToString().CompareTo("Yacute")==0) { return("Ý"); /* latin capital letter Y with acute, U+00DD ISOlat1 */}
			if(entity.ToString().CompareTo("THORN")==0) { return("Þ"); /* latin capital letter THORN, U+00DE ISOlat1 */}
			if(entity.ToString().CompareTo("szlig")==0) { return("ß"); /* latin small letter sharp s = ess-zed, U+00DF ISOlat1 */}
			if(entity.ToString().CompareTo("agrave")==0) { return("à"); /* latin small letter a with grave = latin small letter a grave, U+00E0 ISOlat1 */}
			if(entity.ToString().CompareTo("aacute")==0) { return("á"); /* latin small letter a with acute, U+00E1 ISOlat1 */}
			if(entity.ToString().CompareTo("acirc")==0) { return("â"); /* latin small letter a with circumflex, U+00E2 ISOlat1 */}
			if(entity.ToString().CompareTo("atilde")==0) { return("ã"); /* latin small letter a with tilde, U+00E3 ISOlat1 */}
			if(entity.ToString().CompareTo("auml")==0) { return("ä"); /* latin small letter a with diaeresis, U+00E4 ISOlat1 */}
			if(entity.ToString().CompareTo("aring")==0) { return("å"); /* latin small letter a with ring above = latin small letter a ring,U+00E5 ISOlat1 */}
			if(entity.ToString().CompareTo("aelig")==0) { return("æ"); /* latin small letter ae = latin small ligature ae, U+00E6 ISOlat1 */}
			if(entity.ToString().CompareTo("ccedil")==0) { return("ç"); /* latin small letter c with cedilla, U+00E7 ISOlat1 */}
			if(entity.ToString().CompareTo("egrave")==0) { return("è"); /* latin small letter e with grave, U+00E8 ISOlat1 */}
			if(entity.ToString().CompareTo("eacute")==0) { return("é"); /* latin small letter e with acute, U+00E9 ISOlat1 */}
			if(entity.ToString().CompareTo("ecirc")==0) { return("ê"); /* latin small letter e with circumflex, U+00EA ISOlat1 */}
			if(entity.ToString().CompareTo("euml")==0) { return("ë"); /* latin small letter e with diaeresis, U+00EB ISOlat1 */}
			if(entity.ToString().CompareTo("igrave")==0) { return("ì"); /* latin small letter i with grave, U+00EC ISOlat1 */}
			if(entity.ToString().CompareTo("iacute")==0) { return("í"); /* latin small letter i with acute, U+00ED ISOlat1 */}
			if(entity.ToString().CompareTo("icirc")==0) { return("î"); /* latin small letter i with circumflex, U+00EE ISOlat1 */}
			if(entity.ToString().CompareTo("iuml")==0) { return("ï"); /* latin small letter i with diaeresis, U+00EF ISOlat1 */}
			if(entity.ToString().CompareTo("eth")==0) { return("ð"); /* latin small letter eth, U+00F0 ISOlat1 */}
			if(entity.ToString().CompareTo("ntilde")==0) { return("ñ"); /* latin small letter n with tilde, U+00F1 ISOlat1 */}
			if(entity.ToString().CompareTo("ograve")==0) { return("ò"); /* latin small letter o with grave, U+00F2 ISOlat1 */}
			if(entity.ToString().CompareTo("oacute")==0) { return("ó"); /* latin small letter o with acute, U+00F3 ISOlat1 */}
			if(entity.ToString().CompareTo("ocirc")==0) { return("ô"); /* latin small letter o with circumflex, U+00F4 ISOlat1 */}
			if(entity.ToString().CompareTo("otilde")==0) { return("õ"); /* latin small letter o with tilde, U+00F5 ISOlat1 */}
			if(entity.ToString().CompareTo("ouml")==0) { return("ö"); /* latin small letter o with diaeresis, U+00F6 ISOlat1 */}
			if(entity.ToString().CompareTo("oslash")==0) { return("ø"); /* latin small letter o with stroke, = latin small letter o slash,U+00F8 ISOlat1 */}
			if(entity.ToString().CompareTo("ugrave")==0) { return("ù"); /* latin small letter u with grave, U+00F9 ISOlat1 */}
			if(entity.ToString().CompareTo("uacute")==0) { return("ú"); /* latin small letter u with acute, U+00FA ISOlat1 */}
			if(entity.ToString().CompareTo("ucirc")==0) { return("û"); /* latin small letter u with circumflex,U+00FB ISOlat1 */}
			if(entity.ToString().CompareTo("uuml")==0) { return("ü"); /* latin small letter u with diaeresis,U+00FC ISOlat1 */}
			if(entity.ToString().CompareTo("yacute")==0) { return("ý"); /* latin small letter y with acute, U+00FD ISOlat1 */}
			if(entity.ToString().CompareTo("thorn")==0) { return("þ"); /* latin small letter thorn with, U+00FE ISOlat1 */}
			if(entity.ToString().CompareTo("yuml")==0) { return("ÿ"); /* latin small letter y with diaeresis, U+00FF ISOlat1 */}
			if(entity.ToString().CompareTo("#8704")==0) { return("∀"); /* for all, U+2200 ISOtech */}
			if(entity.ToString().CompareTo("#8706")==0) { return("∂"); /* partial differential, U+2202 ISOtech */}
			if(entity.ToString().CompareTo("#8707")==0) { return("∃"); /* there exists, U+2203 ISOtech */}
			if(entity.ToString().CompareTo("#8709")==0) { return("∅"); /* empty set = null set = diameter, U+2205 ISOamso */}
			if(entity.ToString().CompareTo("#8711")==0) { return("∇"); /* nabla = backward difference, U+2207 ISOtech */}
			if(entity.ToString().CompareTo("#8712")==0) { return("∈"); /* element of, U+2208 ISOtech */}
			if(entity.ToString().CompareTo("#8713")==0) { return("∉"); /* not an element of, U+2209 ISOtech */}
			if(entity.ToString().CompareTo("#8715")==0) { return("∋"); /* contains as member, U+220B ISOtech */}
			if(entity.ToString().CompareTo("#8719")==0) { return("∏"); /* n-ary product = product sign, U+220F ISOamsb */}
			if(entity.ToString().CompareTo("#8721")==0) { return("∑"); /* n-ary sumation, U+2211 ISOamsb */}
			if(entity.ToString().CompareTo("#8722")==0) { return("−"); /* minus sign, U+2212 ISOtech */}
			if(entity.ToString().CompareTo("#8727")==0) { return("∗"); /* asterisk operator, U+2217 ISOtech */}
			if(entity.ToString().CompareTo("#8730")==0) { return("√"); /* square root = radical sign, U+221A  ISOtech */}
			if(entity.ToString().CompareTo("#8733")==0) { return("∝"); /* proportional to, U+221D ISOtech */}
			if(entity.ToString().CompareTo("#8734")==0) { return("∞"); /* infinity, U+221E ISOtech */}
			if(entity.ToString().CompareTo("#8736")==0) { return("∠"); /* angle, U+2220 ISOamso */}
			if(entity.ToString().CompareTo("#8743")==0) { return("∧"); /* logical and = wedge, U+2227 ISOtech */}
			if(entity.ToString().CompareTo("#8744")==0) { return("∨"); /* logical or = vee, U+2228 ISOtech */}
			if(entity.ToString().CompareTo("#8745")==0) { return("∩"); /* intersection = cap, U+2229 ISOtech */}
			if(entity.ToString().CompareTo("#8746")==0) { return("∪"); /* union = cup, U+222A ISOtech */}
			if(entity.ToString().CompareTo("#8747")==0) { return("∫"); /* integral, U+222B ISOtech */}
			if(entity.ToString().CompareTo("#8756")==0) { return("∴"); /* therefore, U+2234 ISOtech */}
			if(entity.ToString().CompareTo("#8764")==0) { return("∼"); /* tilde operator = varies with = similar to, U+223C ISOtech */}
			if(entity.ToString().CompareTo("#8773")==0) { return("≅"); /* approximately equal to, U+2245 ISOtech */}
			if(entity.ToString().CompareTo("#8776")==0) { return("≈"); /* almost equal to = asymptotic to, U+2248 ISOamsr */}
			if(entity.ToString().CompareTo("#8800")==0) { return("≠"); /* not equal to, U+2260 ISOtech */}
			if(entity.ToString().CompareTo("#8801")==0) { return("≡"); /* identical to; U+2261 ISOtech */}
			if(entity.ToString().CompareTo("#8804")==0) { return("≤"); /* less-than or equal to, U+2264 ISOtech */}
			if(entity.ToString().CompareTo("#8805")==0) { return("≥"); /* greater-than or equal to,U+2265 ISOtech */}
			if(entity.ToString().CompareTo("#8834")==0) { return("⊂"); /* subset of, U+2282 ISOtech */}
			if(entity.ToString().CompareTo("#8835")==0) { return("⊃"); /* superset of, U+2283 ISOtech */}
			if(entity.ToString().CompareTo("#8836")==0) { return("⊄"); /* not a subset of, U+2284 ISOamsn */}
			if(entity.ToString().CompareTo("#8838")==0) { return("⊆"); /* subset of or equal to, U+2286 ISOtech */}
			if(entity.ToString().CompareTo("#8839")==0) { return("⊇"); /* superset of or equal to, U+2287 ISOtech */}
			if(entity.ToString().CompareTo("#8853")==0) { return("⊕"); /* circled plus = direct sum, U+2295 ISOamsb */}
			if(entity.ToString().CompareTo("#8855")==0) { return("⊗"); /* circled times = vector product, U+2297 ISOamsb */}
			if(entity.ToString().CompareTo("#8869")==0) { return("⊥"); /* up tack = orthogonal to = perpendicular, U+22A5 ISOtech */}
			if(entity.ToString().CompareTo("#8901")==0) { return("⋅"); /* dot operator, U+22C5 ISOamsb */}
			if(entity.ToString().CompareTo("forall")==0) { return("∀"); /* for all, U+2200 ISOtech */}
			if(entity.ToString().CompareTo("part")==0) { return("∂"); /* partial differential, U+2202 ISOtech */}
			if(entity.ToString().CompareTo("exists")==0) { return("∃"); /* there exists, U+2203 ISOtech */}
			if(entity.ToString().CompareTo("empty")==0) { return("∅"); /* empty set = null set = diameter, U+2205 ISOamso */}
			if(entity.ToString().CompareTo("nabla")==0) { return("∇"); /* nabla = backward difference, U+2207 ISOtech */}
			if(entity.ToString().CompareTo("isin")==0) { return("∈"); /* element of, U+2208 ISOtech */}
			if(entity.ToString().CompareTo("notin")==0) { return("∉"); /* not an element of, U+2209 ISOtech */}
			if(entity.ToString().CompareTo("ni")==0) { return("∋"); /* contains as member, U+220B ISOtech */}
			if(entity.ToString().CompareTo("prod")==0) { return("∏"); /* n-ary product = product sign, U+220F ISOamsb */}
			if(entity.ToString().CompareTo("sum")==0) { return("∑"); /* n-ary sumation, U+2211 ISOamsb */}
			if(entity.ToString().CompareTo("minus")==0) { return("−"); /* minus sign, U+2212 ISOtech */}
			if(entity.ToString().CompareTo("lowast")==0) { return("∗"); /* asterisk operator, U+2217 ISOtech */}
			if(entity.ToString().CompareTo("radic")==0) { return("√"); /* square root = radical sign, U+221A ISOtech */}
			if(entity.ToString().CompareTo("prop")==0) { return("∝"); /* proportional to, U+221D ISOtech */}
			if(entity.ToString().CompareTo("infin")==0) { return("∞"); /* infinity, U+221E ISOtech */}
			if(entity.ToString().CompareTo("ang")==0) { return("∠"); /* angle, U+2220 ISOamso */}
			if(entity.ToString().CompareTo("and")==0) { return("∧"); /* logical and = wedge, U+2227 ISOtech */}
			if(entity.ToString().CompareTo("or")==0) { return("∨"); /* logical or = vee, U+2228 ISOtech */}
			if(entity.ToString().CompareTo("cap")==0) { return("∩"); /* intersection = cap, U+2229 ISOtech */}
			if(entity.ToString().CompareTo("cup")==0) { return("∪"); /* union = cup, U+222A ISOtech */}
			if(entity.ToString().CompareTo("int")==0) { return("∫"); /* integral, U+222B ISOtech */}
			if(entity.ToString().CompareTo("there4")==0) { return("∴"); /* therefore, U+2234 ISOtech */}
			if(entity.ToString().CompareTo("sim")==0) { return("∼"); /* tilde operator = varies with = similar to, U+223C ISOtech */}
			if(entity.ToString().CompareTo("cong")==0) { return("≅"); /* approximately equal to, U+2245 ISOtech */}
			if(entity.ToString().CompareTo("asymp")==0) { return("≈"); /* almost equal to = asymptotic to, U+2248 ISOamsr */}
			if(entity.ToString().CompareTo("ne")==0) { return("≠"); /* not equal to, U+2260 ISOtech */}
			if(entity.ToString().CompareTo("equiv")==0) { return("≡"); /* identical to, U+2261 ISOtech */}
			if(entity.ToString().CompareTo("le")==0) { return("≤"); /* less-than or equal to, U+2264 ISOtech */}
			if(entity.ToString().CompareTo("ge")==0) { return("≥"); /* greater-than or equal to,U+2265 ISOtech */}
			if(entity.ToString().CompareTo("sub")==0) { return("⊂"); /* subset of, U+2282 ISOtech */}
			if(entity.ToString().CompareTo("sup")==0) { return("⊃"); /* superset of, U+2283 ISOtech */}
			if(entity.ToString().CompareTo("nsub")==0) { return("⊄"); /* not a subset of, U+2284 ISOamsn */}
			if(entity.ToString().CompareTo("sube")==0) { return("⊆"); /* subset of or equal to, U+2286 ISOtech */}
			if(entity.ToString().CompareTo("supe")==0) { return("⊇"); /* superset of or equal to, U+2287 ISOtech */}
			if(entity.ToString().CompareTo("oplus")==0) { return("⊕"); /* circled plus = direct sum, U+2295 ISOamsb */}
			if(entity.ToString().CompareTo("otimes")==0) { return("⊗"); /* circled times = vector product, U+2297 ISOamsb */}
			if(entity.ToString().CompareTo("perp")==0) { return("⊥"); /* up tack = orthogonal to = perpendicular, U+22A5 ISOtech */}
			if(entity.ToString().CompareTo("sdot")==0) { return("⋅"); /* dot operator, U+22C5 ISOamsb */}
			if(entity.ToString().CompareTo("#913")==0) { return("Α"); /* greek capital letter alpha, U+0391 */}
			if(entity.ToString().CompareTo("#914")==0) { return("Β"); /* greek capital letter beta, U+0392 */}
			if(entity.ToString().CompareTo("#915")==0) { return("Γ"); /* greek capital letter gamma,U+0393 ISOgrk3 */}
			if(entity.ToString().CompareTo("#916")==0) { return("Δ"); /* greek capital letter delta,U+0394 ISOgrk3 */}
			if(entity.ToString().CompareTo("#917")==0) { return("Ε"); /* greek capital letter epsilon, U+0395 */}
			if(entity.ToString().CompareTo("#918")==0) { return("Ζ"); /* greek capital letter zeta, U+0396 */}
			if(entity.ToString().CompareTo("#919")==0) { return("Η"); /* greek capital letter eta, U+0397 */}
			if(entity.ToString().CompareTo("#920")==0) { return("Θ"); /* greek capital letter theta,U+0398 ISOgrk3 */}
			if(entity.ToString().CompareTo("#921")==0) { return("Ι"); /* greek capital letter iota, U+0399 */}
			if(entity.ToString().CompareTo("#922")==0) { return("Κ"); /* greek capital letter kappa, U+039A */}
			if(entity.ToString().CompareTo("#923")==0) { return("Λ"); /* greek capital letter lambda,U+039B ISOgrk3 */}
			if(entity.ToString().CompareTo("#924")==0) { return("Μ"); /* greek capital letter mu, U+039C */}
			if(entity.ToString().CompareTo("#925")==0) { return("Ν"); /* greek capital letter nu, U+039D */}
			if(entity.ToString().CompareTo("#926")==0) { return("Ξ"); /* greek capital letter xi, U+039E ISOgrk3 */}
			if(entity.ToString().CompareTo("#927")==0) { return("Ο"); /* greek capital letter omicron, U+039F */}
			if(entity.ToString().CompareTo("#928")==0) { return("Π"); /* greek capital letter pi, U+03A0 ISOgrk3 */}
			if(entity.ToString().CompareTo("#929")==0) { return("Ρ"); /* greek capital letter rho, U+03A1 */}
			if(entity.ToString().CompareTo("#931")==0) { return("Σ"); /* greek capital letter sigma,U+03A3 ISOgrk3 */}
			if(entity.ToString().CompareTo("#932")==0) { return("Τ"); /* greek capital letter tau, U+03A4 */}
			if(entity.ToString().CompareTo("#933")==0) { return("Υ"); /* greek capital letter upsilon,U+03A5 ISOgrk3 */}
			if(entity.ToString().CompareTo("#934")==0) { return("Φ"); /* greek capital letter phi,U+03A6 ISOgrk3 */}
			if(entity.ToString().CompareTo("#935")==0) { return("Χ"); /* greek capital letter chi, U+03A7 */}
			if(entity.ToString().CompareTo("#936")==0) { return("Ψ"); /* greek capital letter psi, U+03A8 ISOgrk3 */}
			if(entity.ToString().CompareTo("#937")==0) { return("Ω"); /* greek capital letter omega,U+03A9 ISOgrk3 */}
			if(entity.ToString().CompareTo("#945")==0) { return("α"); /* greek small letter alpha,U+03B1 ISOgrk3 */}
			if(entity.ToString().CompareTo("#946")==0) { return("β"); /* greek small letter beta, U+03B2 ISOgrk3 */}
			if(entity.ToString().CompareTo("#947")==0) { return("γ"); /* greek small letter gamma,U+03B3 ISOgrk3 */}
			if(entity.ToString().CompareTo("#948")==0) { return("δ"); /* greek small letter delta,U+03B4 ISOgrk3 */}
			if(entity.ToString().CompareTo("#949")==0) { return("ε"); /* greek small letter epsilon,U+03B5 ISOgrk3 */}
			if(entity.ToString().CompareTo("#950")==0) { return("ζ"); /* greek small letter zeta, U+03B6 ISOgrk3 */}
			if(entity.ToString().CompareTo("#951")==0) { return("η"); /* greek small letter eta, U+03B7 ISOgrk3 */}
			if(entity.ToString().CompareTo("#952")==0) { return("θ"); /* greek small letter theta,U+03B8 ISOgrk3 */}
			if(entity.ToString().CompareTo("#953")==0) { return("ι"); /* greek small letter iota, U+03B9 ISOgrk3 */}
			if(entity.ToString().CompareTo("#954")==0) { return("κ"); /* greek small letter kappa,U+03BA ISOgrk3 */}
			if(entity.ToString().CompareTo("#955")==0) { return("λ"); /* greek small letter lambda,U+03BB ISOgrk3 */}
			if(entity.ToString().CompareTo("#956")==0) { return("μ"); /* greek small letter mu, U+03BC ISOgrk3 */}
			if(entity.ToString().CompareTo("#957")==0) { return("ν"); /* greek small letter nu, U+03BD ISOgrk3 */}
			if(entity.ToString().CompareTo("#958")==0) { return("ξ"); /* greek small letter xi, U+03BE ISOgrk3 */}
			if(entity.ToString().CompareTo("#959")==0) { return("ο"); /* greek small letter omicron, U+03BF NEW */}
			if(entity.ToString().CompareTo("#960")==0) { return("π"); /* greek small letter pi, U+03C0 ISOgrk3 */}
			if(entity.ToString().CompareTo("#961")==0) { return("ρ"); /* greek small letter rho, U+03C1 ISOgrk3 */}
			if(entity.ToString().CompareTo("#962")==0) { return("ς"); /* greek small letter final sigma,U+03C2 ISOgrk3 */}
			if(entity.ToString().CompareTo("#963")==0) { return("σ"); /* greek small letter sigma,U+03C3 ISOgrk3 */}
			if(entity.ToString().CompareTo("#964")==0) { return("τ"); /* greek small letter tau, U+03C4 ISOgrk3 */}
			if(entity.ToString().CompareTo("#965")==0) { return("υ"); /* greek small letter upsilon,U+03C5 ISOgrk3 */}
			if(entity.ToString().CompareTo("#966")==0) { return("φ"); /* greek small letter phi, U+03C6 ISOgrk3 */}
			if(entity.ToString().CompareTo("#967")==0) { return("χ"); /* greek small letter chi, U+03C7 ISOgrk3 */}
			if(entity.ToString().CompareTo("#968")==0) { return("ψ"); /* greek small letter psi, U+03C8 ISOgrk3 */}
			if(entity.ToString().CompareTo("#969")==0) { return("ω"); /* greek small letter omega,U+03C9 ISOgrk3 */}
			if(entity.ToString().CompareTo("#977")==0) { return("ϑ"); /* greek small letter theta symbol,U+03D1 NEW */}
			if(entity.ToString().CompareTo("#978")==0) { return("ϒ"); /* greek upsilon with hook symbol,U+03D2 NEW */}
			if(entity.ToString().CompareTo("#982")==0) { return("ϖ"); /* greek pi symbol, U+03D6 ISOgrk3 */}
			if(entity.ToString().CompareTo("Alpha")==0) { return("Α"); /* greek capital letter alpha, U+0391 */}
			if(entity.ToString().CompareTo("Beta")==0) { return("Β"); /* greek capital letter beta, U+0392 */}
			if(entity.ToString().CompareTo("Gamma")==0) { return("Γ"); /* greek capital letter gamma,U+0393 ISOgrk3 */}
			if(entity.ToString().CompareTo("Delta")==0) { return("Δ"); /* greek capital letter delta,U+0394 ISOgrk3 */}
			if(entity.ToString().CompareTo("Epsilon")==0) { return("Ε"); /* greek capital letter epsilon, U+0395 */}
			if(entity.ToString().CompareTo("Zeta")==0) { return("Ζ"); /* greek capital letter zeta, U+0396 */}
			if(entity.ToString().CompareTo("Eta")==0) { return("Η"); /* greek capital letter eta, U+0397 */}
			if(entity.ToString().CompareTo("Theta")==0) { return("Θ"); /* greek capital letter theta,U+0398 ISOgrk3 */}
			if(entity.ToString().CompareTo("Iota")==0) { return("Ι"); /* greek capital letter iota, U+0399 */}
			if(entity.ToString().CompareTo("Kappa")==0) { return("Κ"); /* greek capital letter kappa, U+039A */}
			if(entity.ToString().CompareTo("Lambda")==0) { return("Λ"); /* greek capital letter lambda,U+039B ISOgrk3 */}
			if(entity.ToString().CompareTo("Mu")==0) { return("Μ"); /* greek capital letter mu, U+039C */}
			if(entity.ToString().CompareTo("Nu")==0) { return("Ν"); /* greek capital letter nu, U+039D */}
			if(entity.ToString().CompareTo("Xi")==0) { return("Ξ"); /* greek capital letter xi, U+039E ISOgrk3 */}
			if(entity.ToString().CompareTo("Omicron")==0) { return("Ο"); /* greek capital letter omicron, U+039F */}
			if(entity.ToString().CompareTo("Pi")==0) { return("Π"); /* greek capital letter pi, U+03A0 ISOgrk3 */}
			if(entity.ToString().CompareTo("Rho")==0) { return("Ρ"); /* greek capital letter rho, U+03A1 */}
			if(entity.ToString().CompareTo("Sigma")==0) { return("Σ"); /* greek capital letter sigma,U+03A3 ISOgrk3 */}
			if(entity.ToString().CompareTo("Tau")==0) { return("Τ"); /* greek capital letter tau,U+03A4 */}
			if(entity.ToString().CompareTo("Upsilon")==0) { return("Υ"); /* greek capital letter upsilon,U+03A5 ISOgrk3 */}
			if(entity.ToString().CompareTo("Phi")==0) { return("Φ"); /* greek capital letter phi, U+03A6 ISOgrk3 */}
			if(entity.ToString().CompareTo("Chi")==0) { return("Χ"); /* greek capital letter chi, U+03A7 */}
			if(entity.ToString().CompareTo("Psi")==0) { return("Ψ"); /* greek capital letter psi,U+03A8 ISOgrk3 */}
			if(entity.ToString().CompareTo("Omega")==0) { return("Ω"); /* greek capital letter omega,U+03A9 ISOgrk3 */}
			if(entity.ToString().CompareTo("alpha")==0) { return("α"); /* greek small letter alpha,U+03B1 ISOgrk3 */}
			if(entity.ToString().CompareTo("beta")==0) { return("β"); /* greek small letter beta, U+03B2 ISOgrk3 */}
			if(entity.ToString().CompareTo("gamma")==0) { return("γ"); /* greek small letter gamma,U+03B3 ISOgrk3 */}
			if(entity.ToString().CompareTo("delta")==0) { return("δ"); /* greek small letter delta,U+03B4 ISOgrk3 */}
			if(entity.ToString().CompareTo("epsilon")==0) { return("ε"); /* greek small letter epsilon,U+03B5 ISOgrk3 */}
			if(entity.ToString().CompareTo("zeta")==0) { return("ζ"); /* greek small letter zeta, U+03B6 ISOgrk3 */}
			if(entity.ToString().CompareTo("eta")==0) { return("η"); /* greek small letter eta, U+03B7 ISOgrk3 */}
			if(entity.ToString().CompareTo("theta")==0) { return("θ"); /* greek small letter theta,U+03B8 ISOgrk3 */}
			if(entity.ToString().CompareTo("iota")==0) { return("ι"); /* greek small letter iota, U+03B9 ISOgrk3 */}
			if(entity.ToString().CompareTo("kappa")==0) { return("κ"); /* greek small letter kappa,U+03BA ISOgrk3 */}
			if(entity.ToString().CompareTo("lambda")==0) { return("λ"); /* greek small letter lambda,U+03BB ISOgrk3 */}
			if(entity.ToString().CompareTo("mu")==0) { return("μ"); /* greek small letter mu, U+03BC ISOgrk3 */}
			if(entity.ToString().CompareTo("nu")==0) { return("ν"); /* greek small letter nu, U+03BD ISOgrk3 */}
			if(entity.ToString().CompareTo("xi")==0) { return("ξ"); /* greek small letter xi, U+03BE ISOgrk3 */}
			if(entity.ToString().CompareTo("omicron")==0) { return("ο"); /* greek small letter omicron, U+03BF NEW */}
			if(entity.ToString().CompareTo("pi")==0) { return("π"); /* greek small letter pi, U+03C0 ISOgrk3 */}
			if(entity.ToString().CompareTo("rho")==0) { return("ρ"); /* greek small letter rho, U+03C1 ISOgrk3 */}
			if(entity.ToString().CompareTo("sigmaf")==0) { return("ς"); /* greek small letter final sigma,U+03C2 ISOgrk3 */}
			if(entity.ToString().CompareTo("sigma")==0) { return("σ"); /* greek small letter sigma,U+03C3 ISOgrk3 */}
			if(entity.ToString().CompareTo("tau")==0) { return("τ"); /* greek small letter tau, U+03C4 ISOgrk3 */}
			if(entity.ToString().CompareTo("upsilon")==0) { return("υ"); /* greek small letter upsilon,U+03C5 ISOgrk3 */}
			if(entity.ToString().CompareTo("phi")==0) { return("φ"); /* greek small letter phi, U+03C6 ISOgrk3 */}
			if(entity.ToString().CompareTo("chi")==0) { return("χ"); /* greek small letter chi, U+03C7 ISOgrk3 */}
			if(entity.ToString().CompareTo("psi")==0) { return("ψ"); /* greek small letter psi, U+03C8 ISOgrk3 */}
			if(entity.ToString().CompareTo("omega")==0) { return("ω"); /* greek small letter omega,U+03C9 ISOgrk3 */}
			if(entity.ToString().CompareTo("thetasym")==0) { return("ϑ"); /* greek small letter theta symbol,U+03D1 NEW */}
			if(entity.ToString().CompareTo("upsih")==0) { return("ϒ"); /* greek upsilon with hook symbol,U+03D2 NEW */}
			if(entity.ToString().CompareTo("piv")==0) { return("ϖ"); /* greek pi symbol, U+03D6 ISOgrk3 */}
			if(entity.ToString().CompareTo("#338")==0) { return("Œ"); /* latin capital ligature OE,U+0152 ISOlat2 */}
			if(entity.ToString().CompareTo("#339")==0) { return("œ"); /* latin small ligature oe, U+0153 ISOlat2 */}
			if(entity.ToString().CompareTo("#352")==0) { return("Š"); /* latin capital letter S with caron,U+0160 ISOlat2 */}
			if(entity.ToString().CompareTo("#353")==0) { return("š"); /* latin small letter s with caron,U+0161 ISOlat2 */}
			if(entity.ToString().CompareTo("#376")==0) { return("Ÿ"); /* latin capital letter Y with diaeresis,U+0178 ISOlat2 */}
			if(entity.ToString().CompareTo("#402")==0) { return("ƒ"); /* latin small f with hook = function= florin, U+0192 ISOtech */}
			if(entity.ToString().CompareTo("#710")==0) { return("ˆ"); /* modifier letter circumflex accent,U+02C6 ISOpub */}
			if(entity.ToString().CompareTo("#732")==0) { return("˜"); /* small tilde, U+02DC ISOdia */}
			if(entity.ToString().CompareTo("#8194")==0) { return("\u2002"); /* en space, U+2002 ISOpub */}
			if(entity.ToString().CompareTo("#8195")==0) { return("\u2003"); /* em space,U+2003 ISOpub */}
			if(entity.ToString().CompareTo("#8201")==0) { return("\u2009"); /* thin space, U+2009 ISOpub */}
			if(entity.ToString().CompareTo("#8204")==0) { return("\u200C"); /* zero width non-joiner,U+200C NEW RFC 2070 */}
			if(entity.ToString().CompareTo("#8205")==0) { return("\u200D"); /* zero width joiner,U+200D NEW RFC 2070 */}
			if(entity.ToString().CompareTo("#8206")==0) { return("\u200E"); /* left-to-right mark, U+200E NEW RFC 2070 */}
			if(entity.ToString().CompareTo("#8207")==0) { return("\u200F"); /* right-to-left mark, U+200F NEW RFC 2070 */}
			if(entity.ToString().CompareTo("#8249")==0) { return("‹"); /* single left-pointing angle quotation mark,U+2039 ISO proposed */}
			if(entity.ToString().CompareTo("#8250")==0) { return("›"); /* single right-pointing angle quotation mark,U+203A ISO proposed */}
			if(entity.ToString().CompareTo("#8254")==0) { return("‾"); /* overline = spacing overscore,U+203E NEW */}
			if(entity.ToString().CompareTo("#8364")==0) { return("€"); /* euro sign, U+20AC NEW */}
			if(entity.ToString().CompareTo("#8482")==0) { return("™"); /* trade mark sign, U+2122 ISOnum */}
			if(entity.ToString().CompareTo("#8592")==0) { return("←"); /* leftwards arrow, U+2190 ISOnum */}
			if(entity.ToString().CompareTo("#8593")==0) { return("↑"); /* upwards arrow, U+2191 ISOnum*/}
			if(entity.ToString().CompareTo("#8594")==0) { return("→"); /* rightwards arrow, U+2192 ISOnum */}
			if(entity.ToString().CompareTo("#8595")==0) { return("↓"); /* downwards arrow, U+2193 ISOnum */}
			if(entity.ToString().CompareTo("#8596")==0) { return("↔"); /* left right arrow, U+2194 ISOamsa */}
			if(entity.ToString().CompareTo("#8629")==0) { return("↵"); /* downwards arrow with corner leftwards= carriage return, U+21B5 NEW */}
			if(entity.ToString().CompareTo("#8968")==0) { return("⌈"); /* left ceiling = apl upstile,U+2308 ISOamsc */}
			if(entity.ToString().CompareTo("#8969")==0) { return("⌉"); /* right ceiling, U+2309 ISOamsc */}
			if(entity.ToString().CompareTo("#8970")==0) { return("⌊"); /* left floor = apl downstile,U+230A ISOamsc */}
			if(entity.ToString().CompareTo("#8971")==0) { return("⌋"); /* right floor, U+230B ISOamsc */}
			if(entity.ToString().CompareTo("#9674")==0) { return("◊"); /* lozenge, U+25CA ISOpub */}
			if(entity.ToString().CompareTo("#9824")==0) { return("♠"); /* black spade suit, U+2660 ISOpub */}
			if(entity.ToString().CompareTo("#9827")==0) { return("♣"); /* black club suit= shamrock,U+2663 ISOpub */}
			if(entity.ToString().CompareTo("#9829")==0) { return("♥"); /* black heart suit = valentine,U+2665 ISOpub */}
			if(entity.ToString().CompareTo("#9830")==0) { return("♦"); /* black diamond suit, U+2666 ISOpub */}
			if(entity.ToString().CompareTo("OElig")==0) { return("Œ"); /* latin capital ligature OE,U+0152 ISOlat2 */}
			if(entity.ToString().CompareTo("oelig")==0) { return("œ"); /* latin small ligature oe, U+0153 ISOlat2 */}
			if(entity.ToString().CompareTo("Scaron")==0) { return("Š"); /* latin capital letter S with caron,U+0160 ISOlat2 */}
			if(entity.ToString().CompareTo("scaron")==0) { return("š"); /* latin small letter s with caron,U+0161 ISOlat2 */}
			if(entity.ToString().CompareTo("Yuml")==0) { return("Ÿ"); /* latin capital letter Y with diaeresis,U+0178 ISOlat2 */}
			if(entity.ToString().CompareTo("fnof")==0) { return("ƒ"); /* latin small f with hook = function= florin, U+0192 ISOtech */}
			if(entity.ToString().CompareTo("circ")==0) { return("ˆ"); /* modifier letter circumflex accent,U+02C6 ISOpub */}
			if(entity.ToString().CompareTo("tilde")==0) { return("˜"); /* small tilde, U+02DC ISOdia */}
			if(entity.ToString().CompareTo("ensp")==0) { return("\u2002"); /* en space, U+2002 ISOpub */}
			if(entity.ToString().CompareTo("emsp")==0) { return("\u2003"); /* em space,U+2003 ISOpub */}
			if(entity.ToString().CompareTo("thinsp")==0) { return("\u2009"); /* thin space, U+2009 ISOpub */}
			if(entity.ToString().CompareTo("zwnj")==0) { return("\u200C"); /* zero width non-joiner,U+200C NEW RFC 2070 */}
			if(entity.ToString().CompareTo("zwj")==0) { return("\u200D"); /* zero width joiner, U+200D NEW RFC 2070 */}
			if(entity.ToString().CompareTo("lrm")==0) { return("\u200E"); /* left-to-right mark, U+200E NEW RFC 2070 */}
			if(entity.ToString().CompareTo("rlm")==0) { return("\u200F"); /* right-to-left mark, U+200F NEW RFC 2070 */}
			if(entity.ToString().CompareTo("ndash")==0) { return("–"); /* en dash, U+2013 ISOpub */}
			if(entity.ToString().CompareTo("mdash")==0) { return("—"); /* em dash, U+2014 ISOpub */}
			if(entity.ToString().CompareTo("lsquo")==0) { return("‘"); /* left single quotation mark,U+2018 ISOnum */}
			if(entity.ToString().CompareTo("rsquo")==0) { return("’"); /* right single quotation mark,U+2019 ISOnum */}
			if(entity.ToString().CompareTo("sbquo")==0) { return("‚"); /* single low-9 quotation mark, U+201A NEW */}
			if(entity.ToString().CompareTo("ldquo")==0) { return("“"); /* left double quotation mark,U+201C ISOnum */}
			if(entity.ToString().CompareTo("rdquo")==0) { return("”"); /* right double quotation mark,U+201D ISOnum */}
			if(entity.ToString().CompareTo("bdquo")==0) { return("„"); /* double low-9 quotation mark, U+201E NEW */}
			if(entity.ToString().CompareTo("dagger")==0) { return("†"); /* dagger, U+2020 ISOpub */}
			if(entity.ToString().CompareTo("Dagger")==0) { return("‡"); /* double dagger, U+2021 ISOpub */}
			if(entity.ToString().CompareTo("bull")==0) { return("•"); /* bullet = black small circle, U+2022 ISOpub */}
			if(entity.ToString().CompareTo("hellip")==0) { return("…"); /* horizontal ellipsis = three dot leader, U+2026 ISOpub */}
			if(entity.ToString().CompareTo("permil")==0) { return("‰"); /* per mille sign, U+2030 ISOtech */}
			if(entity.ToString().CompareTo("prime")==0) { return("′"); /* prime = minutes = feet, U+2032 ISOtech */}
			if(entity.ToString().CompareTo("Prime")==0) { return("″"); /* double prime = seconds = inches, U+2033 ISOtech */}
			if(entity.ToString().CompareTo("lsaquo")==0) { return("‹"); /* single left-pointing angle quotation mark,U+2039 ISO proposed */}
			if(entity.ToString().CompareTo("rsaquo")==0) { return("›"); /* single right-pointing angle quotation mark,U+203A ISO proposed */}
			if(entity.ToString().CompareTo("oline")==0) { return("‾"); /* overline = spacing overscore, U+203E NEW */}
			if(entity.ToString().CompareTo("trade")==0) { return("™"); /* trade mark sign, U+2122 ISOnum */}
			if(entity.ToString().CompareTo("larr")==0) { return("←"); /* leftwards arrow, U+2190 ISOnum */}
			if(entity.ToString().CompareTo("uarr")==0) { return("↑"); /* upwards arrow, U+2191 ISOnum */}
			if(entity.ToString().CompareTo("rarr")==0) { return("→"); /* rightwards arrow, U+2192 ISOnum */}
			if(entity.ToString().CompareTo("darr")==0) { return("↓"); /* downwards arrow, U+2193 ISOnum */}
			if(entity.ToString().CompareTo("harr")==0) { return("↔"); /* left right arrow, U+2194 ISOamsa */}
			if(entity.ToString().CompareTo("crarr")==0) { return("↵"); /* downwards arrow with corner leftwards= carriage return, U+21B5 NEW */}
			if(entity.ToString().CompareTo("lceil")==0) { return("⌈"); /* left ceiling = apl upstile, U+2308 ISOamsc */}
			if(entity.ToString().CompareTo("rceil")==0) { return("⌉"); /* right ceiling, U+2309 ISOamsc */}
			if(entity.ToString().CompareTo("lfloor")==0) { return("⌊"); /* left floor = apl downstile, U+230A ISOamsc */}
			if(entity.ToString().CompareTo("rfloor")==0) { return("⌋"); /* right floor, U+230B ISOamsc */}
			if(entity.ToString().CompareTo("loz")==0) { return("◊"); /* lozenge, U+25CA ISOpub */}
			if(entity.ToString().CompareTo("spades")==0) { return("♠"); /* black spade suit, U+2660 ISOpub */}
			if(entity.ToString().CompareTo("clubs")==0) { return("♣"); /* black club suit = shamrock, U+2663 ISOpub */}
			if(entity.ToString().CompareTo("hearts")==0) { return("♥"); /* black heart suit = valentine, U+2665 ISOpub */}
			if(entity.ToString().CompareTo("diams")==0) { return("♦"); /* black diamond suit, U+2666 ISOpub */}
			return ("_");
		}
	}
}
