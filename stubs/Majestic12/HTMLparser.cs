// Stands in for the Majestic12 HTML parser (HTMLparser, HTMLchunk, HTMLchunkType), with the members
// Freda2 calls. A small tokenizer of its own: it hands out open tags, close tags, text and comments
// one chunk at a time. Tag and attribute names come out in lower case; attributes are given as a
// Hashtable (hash mode) or as the sParams/sValues arrays (array mode). The contents of <style> come
// out as text and those of <script> as a comment, neither parsed for tags. Init(byte[]) decodes
// with the encoding last set (UTF-8 by default) unless a byte order mark says otherwise;
// SetEncoding during a parse decodes the rest of the bytes anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Majestic12
{
    public enum HTMLchunkType
    {
        OpenTag,
        CloseTag,
        Text,
        Comment
    }

    public class HTMLchunk
    {
        public HTMLchunkType oType;

        // Tag name in lower case (with its "?" for "<?xml"), "" for text and comments.
        public string sTag = "";

        // Hash mode: attribute values by lower-case name.
        public Hashtable oParams;

        // Array mode: the attributes in the order written.
        public int iParams;
        public string[] sParams = new string[0];
        public string[] sValues = new string[0];

        // Text of a text chunk or comment.
        public string oHTML = "";

        // The value of an attribute in either mode, or null.
        internal string Param(string name)
        {
            if (oParams != null)
                return (string)oParams[name];
            for (int i = 0; i < iParams; i++)
            {
                if (sParams[i] == name)
                    return sValues[i];
            }
            return null;
        }
    }

    public class HTMLparser
    {
        // Freda2 sets these. Only bDecodeEntities changes what this parser does; the others hold
        // what it always does: no raw HTML, no mini entities, text between tags only, comments
        // and scripts kept (as comments), blank text given as one space, <x a="1"/> taken as open,
        // and no exception when a page's encoding can't be set.
        public bool bKeepRawHTML = false;
        public bool bDecodeEntities = true;
        public bool bDecodeMiniEntities = false;
        public bool bAutoExtractBetweenTagsOnly = true;
        public bool bAutoKeepComments = true;
        public bool bAutoKeepScripts = true;
        public bool bCompressWhiteSpaceBeforeTag = true;
        public bool bAutoMarkClosedTagsWithParamsAsOpen = true;
        public bool bThrowExceptionOnEncodingSetFailure = false;

        private static HTMLparser _sharedInstance;
        private static readonly object _sharedLock = new object();

        private bool _hashMode = true;

        private Encoding _encoding = new UTF8Encoding(false);
        private bool _encodingFromBom;
        private byte[] _data;
        private int _textStartByte;
        private string _text;
        private int _pos;
        private string _rawTextTag;

        public static HTMLparser SharedParserInstance
        {
            get
            {
                lock (_sharedLock)
                {
                    if (_sharedInstance == null)
                        _sharedInstance = new HTMLparser();
                    return _sharedInstance;
                }
            }
        }

        public void SetChunkHashMode(bool bHashMode)
        {
            _hashMode = bHashMode;
        }

        public void InitMiniEntities()
        {
        }

        public void Init(byte[] data)
        {
            _data = data;
            _encodingFromBom = false;
            int start = 0;
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
            {
                _encoding = new UTF8Encoding(false);
                start = 3;
            }
            else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xFE && data[2] == 0 && data[3] == 0)
            {
                _encoding = new UTF32Encoding(false, false);
                start = 4;
            }
            else if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            {
                _encoding = new UnicodeEncoding(false, false);
                start = 2;
            }
            else if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            {
                _encoding = new UnicodeEncoding(true, false);
                start = 2;
            }
            _encodingFromBom = start > 0;
            _textStartByte = start;
            _text = _encoding.GetString(data, start, data.Length - start);
            _pos = 0;
            _rawTextTag = null;
        }

        // Before Init: the encoding Init decodes with. During a parse: the rest of the bytes are
        // decoded anew with it. A byte order mark found by Init outranks both.
        public void SetEncoding(Encoding encoding)
        {
            if (encoding == null)
                throw new ArgumentNullException("encoding");
            if (_text == null)
            {
                _encoding = encoding;
                return;
            }
            if (_encodingFromBom || encoding.CodePage == _encoding.CodePage)
                return;
            int consumed = _textStartByte + _encoding.GetByteCount(_text.Substring(0, _pos));
            if (consumed > _data.Length)
                consumed = _data.Length;
            _encoding = encoding;
            _textStartByte = consumed;
            _text = encoding.GetString(_data, consumed, _data.Length - consumed);
            _pos = 0;
        }

        public void Reset()
        {
            _data = null;
            _text = null;
            _pos = 0;
            _rawTextTag = null;
            _encodingFromBom = false;
            _encoding = new UTF8Encoding(false);
        }

        // The next chunk, or null at the end of the data.
        public HTMLchunk ParseNext()
        {
            while (_text != null && _pos < _text.Length)
            {
                HTMLchunk chunk;
                if (_rawTextTag != null)
                    chunk = ParseRawText();
                else if (_text[_pos] == '<' && StartsTag(_pos))
                    chunk = ParseMarkup();
                else
                    chunk = ParseText();
                if (chunk != null)
                    return chunk;
            }
            return null;
        }

        // Reads the encoding from <meta charset="..."> or <meta http-equiv="content-type"
        // content="...; charset=...">. bCharsetWasFound tells whether the tag names one; the
        // result whether the parser now uses it.
        public static bool HandleMetaEncoding(HTMLparser oP, HTMLchunk oChunk, ref bool bCharsetWasFound)
        {
            string charset = oChunk.Param("charset");
            if (charset == null)
            {
                string httpEquiv = oChunk.Param("http-equiv");
                string content = oChunk.Param("content");
                if (httpEquiv == null || content == null
                    || !httpEquiv.Trim().Equals("content-type", StringComparison.OrdinalIgnoreCase))
                    return false;
                int at = content.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                if (at < 0)
                    return false;
                charset = content.Substring(at + 8);
                int end = charset.IndexOfAny(new char[] { ';', ' ', '\t' });
                if (end >= 0)
                    charset = charset.Substring(0, end);
            }
            charset = charset.Trim().Trim('"', '\'');
            if (charset.Length == 0)
                return false;
            bCharsetWasFound = true;
            try
            {
                oP.SetEncoding(Encoding.GetEncoding(charset));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool StartsTag(int at)
        {
            if (at + 1 >= _text.Length)
                return false;
            char c = _text[at + 1];
            return char.IsLetter(c) || c == '/' || c == '!' || c == '?';
        }

        private HTMLchunk ParseText()
        {
            int end = _pos;
            while (end < _text.Length && !(_text[end] == '<' && StartsTag(end)))
                end++;
            string text = _text.Substring(_pos, end - _pos);
            _pos = end;
            if (text.Trim().Length == 0)
                text = " ";
            else
                text = Decode(text);
            return NewChunk(HTMLchunkType.Text, "", text);
        }

        // The contents of <style> or <script>, up to their close tag.
        private HTMLchunk ParseRawText()
        {
            string tag = _rawTextTag;
            _rawTextTag = null;
            int end = _text.IndexOf("</" + tag, _pos, StringComparison.OrdinalIgnoreCase);
            if (end < 0)
                end = _text.Length;
            string text = _text.Substring(_pos, end - _pos);
            _pos = end;
            if (text.Length == 0)
                return null;
            if (tag == "script")
                return NewChunk(HTMLchunkType.Comment, "", text);
            return NewChunk(HTMLchunkType.Text, "", text);
        }

        private HTMLchunk ParseMarkup()
        {
            if (string.CompareOrdinal(_text, _pos, "<!--", 0, 4) == 0)
            {
                int end = _text.IndexOf("-->", _pos + 4, StringComparison.Ordinal);
                string inner = end < 0 ? _text.Substring(_pos + 4) : _text.Substring(_pos + 4, end - _pos - 4);
                _pos = end < 0 ? _text.Length : end + 3;
                return NewChunk(HTMLchunkType.Comment, "", inner);
            }
            if (string.CompareOrdinal(_text, _pos, "<![CDATA[", 0, 9) == 0)
            {
                int end = _text.IndexOf("]]>", _pos + 9, StringComparison.Ordinal);
                string inner = end < 0 ? _text.Substring(_pos + 9) : _text.Substring(_pos + 9, end - _pos - 9);
                _pos = end < 0 ? _text.Length : end + 3;
                return NewChunk(HTMLchunkType.Text, "", inner);
            }
            if (_text[_pos + 1] == '!')
            {
                // <!DOCTYPE ...> and other declarations
                int end = _text.IndexOf('>', _pos);
                string inner = end < 0 ? _text.Substring(_pos + 2) : _text.Substring(_pos + 2, end - _pos - 2);
                _pos = end < 0 ? _text.Length : end + 1;
                return NewChunk(HTMLchunkType.Comment, "", inner);
            }

            bool isCloseTag = _text[_pos + 1] == '/';
            _pos += isCloseTag ? 2 : 1;
            int nameStart = _pos;
            while (_pos < _text.Length && !char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '>'
                   && !(_text[_pos] == '/' && _pos > nameStart))
                _pos++;
            string tag = _text.Substring(nameStart, _pos - nameStart).ToLowerInvariant();

            List<string> names = new List<string>();
            List<string> values = new List<string>();
            bool closed = false;
            while (_pos < _text.Length)
            {
                char c = _text[_pos];
                if (c == '>')
                {
                    _pos++;
                    break;
                }
                if (char.IsWhiteSpace(c) || (c == '?' && tag.StartsWith("?")))
                {
                    _pos++;
                    continue;
                }
                if (c == '/')
                {
                    closed = true;
                    _pos++;
                    continue;
                }
                closed = false;
                int attrStart = _pos;
                while (_pos < _text.Length && !char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '='
                       && _text[_pos] != '>' && _text[_pos] != '/')
                    _pos++;
                string name = _text.Substring(attrStart, _pos - attrStart).ToLowerInvariant();
                string value = "";
                int afterName = _pos;
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                    _pos++;
                if (_pos < _text.Length && _text[_pos] == '=')
                {
                    _pos++;
                    while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                        _pos++;
                    value = ReadValue();
                }
                else
                {
                    _pos = afterName;
                }
                if (!isCloseTag)
                {
                    names.Add(name);
                    values.Add(Decode(value));
                }
            }

            HTMLchunkType type;
            if (isCloseTag)
                type = HTMLchunkType.CloseTag;
            else if (closed && names.Count == 0)
                type = HTMLchunkType.CloseTag;
            else
                type = HTMLchunkType.OpenTag;
            if (!isCloseTag && !closed && (tag == "script" || tag == "style"))
                _rawTextTag = tag;

            HTMLchunk chunk = NewChunk(type, tag, "");
            chunk.iParams = names.Count;
            chunk.sParams = names.ToArray();
            chunk.sValues = values.ToArray();
            if (_hashMode)
            {
                chunk.oParams = new Hashtable();
                for (int i = 0; i < names.Count; i++)
                    chunk.oParams[names[i]] = values[i];
            }
            return chunk;
        }

        // An attribute value, quoted or not.
        private string ReadValue()
        {
            if (_pos >= _text.Length)
                return "";
            char quote = _text[_pos];
            if (quote == '"' || quote == '\'')
            {
                int end = _text.IndexOf(quote, _pos + 1);
                if (end < 0)
                    end = _text.Length;
                string quoted = _text.Substring(_pos + 1, end - _pos - 1);
                _pos = Math.Min(end + 1, _text.Length);
                return quoted;
            }
            int start = _pos;
            while (_pos < _text.Length && !char.IsWhiteSpace(_text[_pos]) && _text[_pos] != '>')
                _pos++;
            return _text.Substring(start, _pos - start);
        }

        private string Decode(string s)
        {
            if (s.IndexOf('&') < 0)
                return s;
            return bDecodeEntities ? WebUtility.HtmlDecode(s) : s;
        }

        private HTMLchunk NewChunk(HTMLchunkType type, string tag, string html)
        {
            HTMLchunk chunk = new HTMLchunk();
            chunk.oType = type;
            chunk.sTag = tag;
            chunk.oHTML = html;
            if (_hashMode)
                chunk.oParams = new Hashtable();
            return chunk;
        }
    }
}
