/*
 * Adds Python-aware editing to an ICSharpCode text editor: one strategy indents the line after a
 * line ending in a colon, and another builds collapsible regions for def and class blocks. Folding
 * walks the lines top to bottom and keeps a stack of open blocks keyed by the word index where
 * each header starts. A block closes when a later non-blank line starts at or left of that index.
 * Blank and deleted lines never close a block.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;

namespace Ripe.SharpDev {
class PythonFormattingStrategy : DefaultFormattingStrategy
{
                
                /// <summary>
                /// When the previous line ends with a colon, the current line gets that line's
                /// indentation plus one level: four spaces, or a tab when tabs aren't converted. It
                /// returns the new indent length; otherwise the default behaviour applies. For
                /// example, "    def f():" with spaces gives an 8-character indent. A colon
                /// followed by trailing spaces does not count.
                /// </summary>
                protected override int SmartIndentLine(TextArea area,int line)
                {
                    IDocument document = area.Document;
                    LineSegment prevLine = document.GetLineSegment(line - 1);
                    if (document.GetText(prevLine).EndsWith(":")) {
                        LineSegment newLine = document.GetLineSegment(line);
                        
                        string indentation = "    ";
                        if (!area.TextEditorProperties.ConvertTabsToSpaces) {
                            indentation = "\t";
                        }
                        string newLineIndent = GetIndentation(area, line - 1) + indentation;
                        
                        // The whole line is rewritten as the new indent plus its existing text, so
                        // any leading whitespace already on the line stays after the inserted
                        // indent.
                        document.Replace(newLine.Offset, newLine.Length, newLineIndent + document.GetText(newLine));
                        return newLineIndent.Length;
                    }
                    
                    
                    return base.SmartIndentLine(area, line);
                }
}
}

namespace Ripe.SharpDev {
class PythonFoldingStrategy : IFoldingStrategy
{
                /// <summary>
                /// Only these two keywords open a fold, and matching is ordinal and therefore
                /// case-sensitive.
                /// </summary>
                static readonly string[] m_tokens = new string[] { "def", "class" };

                static bool IsStartToken(string token)
                {
                    for (int i = 0; i < m_tokens.Length; i++) {
                        if (token.Equals(m_tokens[i], StringComparison.Ordinal))
                            return true;
                    }
                    return false;
                }

                /// <summary>
                /// Returns an index into the word list, not a character column, or -1 for a null
                /// list or a whitespace-only line. Callers treat -1 as a blank line.
                /// </summary>
                static int FirstNonWhiteSpaceWord(List<TextWord> words)
                {
                    if (words == null)
                        return -1;
                    for (int i = 0; i < words.Count; i++) {
                        if (!words[i].IsWhiteSpace)
                            return i;
                    }
                    return -1;
                }

                /// <summary>
                /// Trailing whitespace words are skipped, so a header followed by anything after
                /// its colon, such as a comment, is not recognised.
                /// </summary>
                static bool LastWordIsColon(List<TextWord> words)
                {
                    if (words == null)
                        return false;
                    for (int i = words.Count - 1; i >= 0; i--) {
                        if (!words[i].IsWhiteSpace)
                            return words[i].Word == ":";
                    }
                    return false;
                }

                public List<FoldMarker> GenerateFoldMarkers(IDocument document, string fileName, object parseInformation)
                {
                    // white lines are ignored
                    var stack = new Stack<FoldInfo>();
                    var list = new List<FoldMarker>();
                    for (int i = 0; i < document.TotalNumberOfLines; i++) {
                        var segment = document.GetLineSegment(i);
                        if (segment.IsDeleted)
                            continue;
                        var words = segment.Words;
                        int firstWordPos = FirstNonWhiteSpaceWord(words);
                        if (firstWordPos < 0)
                            continue;

                        // close over blocks
                        while (stack.Count > 0 && stack.Peek().start_column >= firstWordPos) {
                            var info = stack.Pop();
                            list.Add(new FoldMarker(document, info.start_line, info.start_column, info.end_line, info.end_column, FoldType.TypeBody, info.foldtext));
                            if (stack.Count > 0) {
                                stack.Peek().end_line = info.end_line;
                                stack.Peek().end_column = info.end_column;
                            }
                        }

                        var firstWord = words[firstWordPos];
                        if (firstWord != null && IsStartToken(firstWord.Word) && LastWordIsColon(words)) {
                            var info = new FoldInfo();

                            info.foldtext = document.GetText(segment).Trim();
                            info.start_column = firstWordPos;
                            info.start_line = segment.LineNumber;
                            
                            stack.Push(info);
                        }
                        // Extends the innermost open block to this line, using the line's
                        // TotalLength as its end column.
                        if (stack.Count > 0) {
                            var info = stack.Peek();
                            info.end_line = segment.LineNumber;
                            info.end_column = segment.TotalLength;
                        }
                    }
                    // Blocks still open at the end of the document are closed here, innermost
                    // first, with the same end propagation to the parent.
                    while (stack.Count > 0) {
                        var info = stack.Pop();
                        list.Add(new FoldMarker(document, info.start_line, info.start_column, info.end_line, info.end_column, FoldType.TypeBody, info.foldtext));
                        if (stack.Count > 0) {
                            var prev = stack.Peek();
                            prev.end_line = info.end_line;
                            prev.end_column = info.end_column;
                        }
                    }
                    return list;
                }

                /// <summary>
                /// Reference type, so changes made through Peek update the entry held on the stack
                /// in place.
                /// </summary>
                class FoldInfo
                {
                    public int start_line;
                    public int end_line;
                    public int start_column;
                    public int end_column;
                    public string foldtext;
                }
}
}
