/*
 * Options for an HTTP request's method and result form.
 */
using System;

namespace DrariBex.Core.Helpers.Ex
{
    public enum RequestType
    {
        Get,
        Post,
        PostFile
    }

    public enum ResultType
    {
        String,
        Byte
    }
}
