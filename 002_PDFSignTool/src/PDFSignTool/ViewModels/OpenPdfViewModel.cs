/*
 * Offers an open-PDF command that only raises OpenPdfAction for a handler the view registers.
 * InitOpenPdfCommand must run first, because OpenPdf is null until then.
 */
using ReactiveUI;
using System;
using System.Reactive;

namespace PDFSignTool.ViewModels;
public class OpenPdfViewModel : ViewModelBase
{
    public Interaction<Unit, Unit> OpenPdfAction { get; }
    public ReactiveCommand<Unit, Unit> OpenPdf { get; private set; }
    public OpenPdfViewModel()
    {
        OpenPdfAction = new Interaction<Unit, Unit>();
    }

    public void InitOpenPdfCommand(IObservable<bool> canExecute)
    {
        OpenPdf = ReactiveCommand.CreateFromObservable(() => OpenPdfAction.Handle(Unit.Default), canExecute);
    }
}
