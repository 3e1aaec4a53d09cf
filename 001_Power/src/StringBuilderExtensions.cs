using System;
using System.Text;

namespace Power
{
    /// <summary>
    /// Formatting straight into a StringBuilder, for text that changes every frame.
    /// The arguments are generic so numbers are written without boxing and without
    /// making an intermediate string.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the format string with {0} replaced by arg1.
        /// </summary>
        public static StringBuilder ConcatFormat<A>(this StringBuilder stringBuilder, string format, A arg1)
        {
            // Unused slots are filled with 0. argCount limits which indexes the format may name,
            // so "{1}" with one argument throws.
            return ConcatFormatCore(stringBuilder, format, 1, arg1, 0, 0, 0);
        }

        /// <summary>
        /// Appends the format string with {0} and {1} replaced by the arguments.
        /// </summary>
        public static StringBuilder ConcatFormat<A, B>(this StringBuilder stringBuilder, string format, A arg1, B arg2)
        {
            return ConcatFormatCore(stringBuilder, format, 2, arg1, arg2, 0, 0);
        }

        /// <summary>
        /// Appends the format string with {0} to {3} replaced by the arguments.
        /// </summary>
        public static StringBuilder ConcatFormat<A, B, C, D>(this StringBuilder stringBuilder, string format, A arg1, B arg2, C arg3, D arg4)
        {
            return ConcatFormatCore(stringBuilder, format, 4, arg1, arg2, arg3, arg4);
        }

        /// <summary>
        /// Copies the format string, replacing each {index} or {index:format} with the
        /// argument it names, formatted as string.Format would (current culture).
        /// "{{" and "}}" stand for single braces.
        /// </summary>
        static StringBuilder ConcatFormatCore<A, B, C, D>(StringBuilder stringBuilder, string format, int argCount, A arg1, B arg2, C arg3, D arg4)
        {
            // Plain text is not copied one character at a time. It is written in one Append when a
            // brace or the end of the format is reached.
            int literalStart = 0;
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                if (c != '{' && c != '}')
                {
                    i++;
                    continue;
                }

                // Write out the plain text before the brace.
                stringBuilder.Append(format, literalStart, i - literalStart);

                // A doubled brace is tested before the lone '}' error, so "a}}b" gives "a}b"
                // instead of throwing.
                if (i + 1 < format.Length && format[i + 1] == c)
                {
                    // An escaped brace.
                    stringBuilder.Append(c);
                    i += 2;
                    literalStart = i;
                    continue;
                }
                if (c == '}')
                {
                    throw new FormatException("Unexpected '}' in format string: " + format);
                }

                // Read the argument index.
                i++;
                int index = 0;
                int indexStart = i;
                // Only digits are read, so alignment such as "{0,5}" stops at ',' and throws
                // "Missing '}'" below.
                while (i < format.Length && format[i] >= '0' && format[i] <= '9')
                {
                    // For example, "{12}" reads index 12, which the argCount check then rejects.
                    index = index * 10 + (format[i] - '0');
                    i++;
                }
                if (i == indexStart || index >= argCount)
                {
                    throw new FormatException("Bad argument index in format string: " + format);
                }

                // Read the optional format specifier.
                string itemFormat = null;
                if (i < format.Length && format[i] == ':')
                {
                    int formatStart = i + 1;
                    // The specifier runs to the first '}', so it cannot itself hold a '}'. In
                    // "{0:N2}" it is "N2".
                    int formatEnd = format.IndexOf('}', formatStart);
                    if (formatEnd < 0)
                    {
                        throw new FormatException("Missing '}' in format string: " + format);
                    }
                    itemFormat = format.Substring(formatStart, formatEnd - formatStart);
                    // i is left on the closing '}' so that the check below passes and consumes it.
                    i = formatEnd;
                }
                if (i >= format.Length || format[i] != '}')
                {
                    throw new FormatException("Missing '}' in format string: " + format);
                }
                i++;
                literalStart = i;

                // The argCount check above keeps a valid index within 0 to argCount - 1, so each
                // index has a case.
                switch (index)
                {
                    case 0: AppendValue(stringBuilder, arg1, itemFormat); break;
                    case 1: AppendValue(stringBuilder, arg2, itemFormat); break;
                    case 2: AppendValue(stringBuilder, arg3, itemFormat); break;
                    case 3: AppendValue(stringBuilder, arg4, itemFormat); break;
                }
            }

            // This writes the text after the last item. A format with no braces is copied whole
            // here.
            stringBuilder.Append(format, literalStart, format.Length - literalStart);
            return stringBuilder;
        }

        /// <summary>
        /// Formats the value directly into the builder (numbers are not boxed).
        /// </summary>
        static void AppendValue<T>(StringBuilder stringBuilder, T value, string itemFormat)
        {
            // The handler is given 0 literal characters and 1 hole, and writes into stringBuilder
            // itself. With no provider it formats with the current culture.
            StringBuilder.AppendInterpolatedStringHandler handler = new StringBuilder.AppendInterpolatedStringHandler(0, 1, stringBuilder);
            handler.AppendFormatted(value, itemFormat);
            // This completes the handler. The formatted text is already in stringBuilder by this
            // point.
            stringBuilder.Append(ref handler);
        }
    }
}
