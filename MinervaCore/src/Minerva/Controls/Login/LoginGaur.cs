using AutoUpdater;
using Eto.Drawing;
using Eto.Forms;
using Minerva.Controls;
using MinervaLib.Gaur;
using MinervaLib.UserSettings;
using MinervaLib.WebUntis;
using MinervaCore.Controls;
using MinervaCore.Framework;

namespace Minerva.Controls.Login
{
}
