/*
 * Default.cs --
 *
 * Stand-in for the script engine's plug-in base class (Eagle._Plugins.Default), written from the add-on's plug-in
 * classes, which only derive from it. Not the engine itself.
 */

using Eagle._Interfaces.Public;

namespace Eagle._Plugins
{
    public class Default : IPlugin
    {
        public Default()
        {
            // do nothing.
        }
    }
}
