/*
 * Declares an internal class with no members.
 */
using System;

namespace DrariBex.Contacts.Converter
{
    class MsgCenterConverter
    {
    }
}
